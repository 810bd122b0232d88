/*
 * Helpers for the API: checkvalidation runs data-annotation validation on any object and reduces
 * the result to one message, MastersName turns an integer code into a master name, and
 * ConvertPDFUrlToBase64 turns a PDF on disk into a data URI string. Errors while reading the PDF
 * are written through the Log instance in field l and are not passed on to the caller.
 */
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
            // Passing true checks every validation attribute on each property, not only Required,
            // so all failing rules are collected into results.
            Validator.TryValidateObject(obj, context, results, true);

            if (results.Count == 0)
                error = string.Empty;
            else
            {
                // Only the first failure is reported, so an object breaking two rules returns one
                // message; a valid object returns an empty string.
                error = results[0].ErrorMessage;
            }

            return error;
        }
        public string MastersName(int iMaster)
        {
            var masterName = "";
            // Most names have two codes, e.g. 6 and 40 both give AssetCategory, while 5 maps only
            // to FixedAsset; any code not listed returns an empty string.
            if (iMaster == 5)
            {
                masterName = "FixedAsset";
            }
            else if (iMaster == 6 || iMaster == 40)
            {
                masterName = "AssetCategory";
            }
            else if (iMaster == 7 || iMaster == 43)
            {
                masterName = "Condition";
            }
            else if (iMaster == 8 || iMaster == 41)
            {
                masterName = "AllocationType";
            }
            else if (iMaster == 9 || iMaster == 51)
            {
                masterName = "Room";
            }
            else if (iMaster == 10 || iMaster == 47)
            {
                masterName = "Location";
            }
            else if (iMaster == 11 || iMaster == 46)
            {
                masterName = "Floor";
            }
            else if (iMaster == 12 || iMaster == 50)
            {
                masterName = "Building";
            }
            else if (iMaster == 13 || iMaster == 45)
            {
                masterName = "Employee";
            }
            else if (iMaster == 14 || iMaster == 42)
            {
                masterName = "Company";
            }
            else if (iMaster == 15 || iMaster == 37)
            {
                masterName = "Account";
            }
            else if (iMaster == 16 || iMaster == 48)
            {
                masterName = "Project";
            }
            else if (iMaster == 17 || iMaster == 49)
            {
                masterName = "Warehouse";
            }
            else if (iMaster == 25 || iMaster == 44)
            {
                masterName = "Department";
            }
            else if (iMaster == 39 || iMaster == 52)
            {
                masterName = "AssetSubCategory";
            }


            return masterName;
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
                // The argument is read as a file system path, not fetched over HTTP.
                byte[] data = File.ReadAllBytes(url);
                string attachment = Convert.ToBase64String(data);
                string fileToDisplay = string.Format("data:application/pdf;base64,{0}", attachment);

                return fileToDisplay;
            }
            catch (Exception ex)
            {
                // Any read error, such as a missing file, is logged with the class name and stack
                // trace and becomes an empty string, so callers should check for empty rather than
                // catch.
                l.CreateLog(GetType().Name + "\nMethod:  Common \n" + ex.ToString());
                return string.Empty;
            }
           
        }
    }
}
