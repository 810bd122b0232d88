using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Runtime.Caching;

namespace Ixtenex.Asset.WebAPI.General
{
    public class Commonclass
    {
        Log l = new Log();
        public string checkvalidation(object obj)
        {
            var error = "";

            ValidationContext context = new ValidationContext(obj, serviceProvider: null, items: null);
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(obj, context, results, true);

            if (results.Count == 0)
                error = string.Empty;
            else
            {
                error = results[0].ErrorMessage;
            }

            return error;
        }
        public string MastersName(int iMaster)
        {
            var Type1 = "";
            if (iMaster == 5)
            {
                Type1 = "FixedAsset";
            }
            else if (iMaster == 6 || iMaster == 40)
            {
                Type1 = "AssetCategory";
            }
            else if (iMaster == 7 || iMaster == 43)
            {
                Type1 = "Condition";
            }
            else if (iMaster == 8 || iMaster == 41)
            {
                Type1 = "AllocationType";
            }
            else if (iMaster == 9 || iMaster == 51)
            {
                Type1 = "Room";
            }
            else if (iMaster == 10 || iMaster == 47)
            {
                Type1 = "Location";
            }
            else if (iMaster == 11 || iMaster == 46)
            {
                Type1 = "Floor";
            }
            else if (iMaster == 12 || iMaster == 50)
            {
                Type1 = "Building";
            }
            else if (iMaster == 13 || iMaster == 45)
            {
                Type1 = "Employee";
            }
            else if (iMaster == 14 || iMaster == 42)
            {
                Type1 = "Company";
            }
            else if (iMaster == 15 || iMaster == 37)
            {
                Type1 = "Account";
            }
            else if (iMaster == 16 || iMaster == 48)
            {
                Type1 = "Project";
            }
            else if (iMaster == 17 || iMaster == 49)
            {
                Type1 = "Warehouse";
            }
            else if (iMaster == 25 || iMaster == 44)
            {
                Type1 = "Department";
            }
            else if (iMaster == 39 || iMaster == 52)
            {
                Type1 = "AssetSubCategory";
            }


            return Type1;
        }


        /// <summary>
        /// Method to convert a PDF file to a Base64 data URI
        /// </summary>
        /// <param name="url">Path of PDF file</param>
        /// <returns>Base64 data URI of PDF file</returns>
        public string ConvertPDFUrlToBase64(string url)
        {
            try
            {
                byte[] data = File.ReadAllBytes(url);
                string attachment = Convert.ToBase64String(data);
                string fileToDisplay = string.Format("data:application/pdf;base64,{0}", attachment);

                return fileToDisplay;
            }
            catch (Exception ex)
            {
                l.CreateLog(GetType().Name + "\nMethod:  Common \n" + ex.ToString());
                return string.Empty;
            }
           
        }
    }
}
