/*
 * Serves report and dashboard data over HTTP GET: each action runs a stored procedure, reshapes
 * the returned data and wraps it in an APIResponse envelope. Most report actions follow one path:
 * choose a procedure name, build SQL parameters from query-string values, fetch a DataTable, drop
 * internal columns, strip a lowercase one-letter prefix from column names, then serialize the
 * table to a JSON string placed in ResultData. A non-empty result gives Status "Success" and an
 * empty one gives "Failure" with "No Data", both with HTTP 200. Any exception gives "Error" with
 * HTTP 500 and is passed to CreateLog. The envelope and the outgoing message are instance fields
 * that each action overwrites before returning.
 */
using Newtonsoft.Json;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Cors;
using Ixtenex.Asset.WebAPI.General;
using Ixtenex.Asset.WebAPI.Models;

namespace Ixtenex.Asset.WebAPI.Controllers
{
    /// <summary>
    /// Allows cross-origin calls from any origin, with any header and any HTTP method, for every
    /// action in this controller.
    /// </summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class ReportController : ApiController
    {
        /// <summary>
        /// Runs the stored procedures for every action, through GetDataTable for a single result
        /// set or GetDataSet for several.
        /// </summary>
        ClassDB cdb = new ClassDB();
        Log l = new Log();
        /// <summary>
        /// Envelope shared by all actions. Each action sets Status and MessageDescription on every
        /// path, but the exception path leaves ResultData unassigned.
        /// </summary>
        APIResponse response = new APIResponse();
        Commonclass c = new Commonclass();
        /// <summary>
        /// Assigned on every path before the method returns, so the return that follows each catch
        /// block sends the HTTP 500 message built there.
        /// </summary>
        HttpResponseMessage responseMsg;

        [SwaggerOperation(Tags = new[] { "Reports" })]
        [HttpGet]
        [Route("Assets/GetTransReport")]
        public HttpResponseMessage GetTransReport(string FromDate, string ToDate, int iDocType, int Assetid = 0, int Companyid = 0, int Supplierid = 0, int Warehouseid = 0, int Projectid = 0, int AssetCategoryid = 0, int Depreciable = 0, int Locationid = 0, int DocNo = 0, int Employeeid = 0)
        {
            try
            {
                // Only iDocType values 1 to 5 pick a procedure. Types 2 and 3 share one procedure
                // and are told apart by the @DocType parameter below. Any other value leaves the
                // name empty.
                string sProcedure = "";
                if (iDocType == 1)
                {
                    sProcedure = "xsp_R_GetTransReportReceipt";
                }
                else if (iDocType == 2 || iDocType == 3)
                {
                    sProcedure = "xsp_R_GetTransReport";
                }
                else if (iDocType == 4)
                {
                    sProcedure = "xsp_R_GetTransReportOpening";
                }
                else if (iDocType == 5)
                {
                    sProcedure = "xsp_R_GetTransReportTransfer";
                }
                DataTable dtData = new DataTable();
                List<SqlParameter> parameterList = new List<SqlParameter>();
                // SqlParameter infers the SQL type from the CLR value, so the int filters go as
                // integers and the two date strings go as text. A filter left at its default 0
                // still sends 0.
                parameterList.Add(new SqlParameter("@fId", Assetid));
                parameterList.Add(new SqlParameter("@iCompany",Companyid));
                parameterList.Add(new SqlParameter("@iSupplier", Supplierid));
                parameterList.Add(new SqlParameter("@iWarehouse", Warehouseid));
                parameterList.Add(new SqlParameter("@iProject",Projectid));
                parameterList.Add(new SqlParameter("@DocType", iDocType));
                parameterList.Add(new SqlParameter("@iAssetType", AssetCategoryid));
                parameterList.Add(new SqlParameter("@fDate", FromDate));
                parameterList.Add(new SqlParameter("@tDate", ToDate));
                parameterList.Add(new SqlParameter("@iLocation", Locationid));
                parameterList.Add(new SqlParameter("@Depreciable", Depreciable));
                parameterList.Add(new SqlParameter("@DocNo", DocNo));
                parameterList.Add(new SqlParameter("@iEmployee", Employeeid));
                // @Condition is always sent as an empty string from this action.
                parameterList.Add(new SqlParameter("@Condition", ""));
                dtData = cdb.GetDataTable(sProcedure, CommandType.StoredProcedure, parameterList);
                // The column work below runs only when rows came back, because an empty table may
                // not contain the columns it names.
                if (dtData.Rows.Count > 0)
                {
                    // Type 4 keeps its id columns and renames only the company and project name
                    // columns. Every other type first drops nine id columns and then renames
                    // three. Columns.Remove throws ArgumentException when a named column is
                    // missing, which sends the request to the catch block as a 500.
                    if (iDocType != 4)
                    {
                        // These removals must come before the prefix strip below. After it,
                        // "iTransId" would be named "TransId" and this call would not find it.
                        dtData.Columns.Remove("iTransId");
                        dtData.Columns.Remove("iApproved");
                        dtData.Columns.Remove("iDocType");
                        dtData.Columns.Remove("iSupplier");
                        dtData.Columns.Remove("iCompany");
                        dtData.Columns.Remove("iProject");
                        dtData.Columns.Remove("iFixedAsset");
                        dtData.Columns.Remove("iWarehouse");
                        dtData.Columns.Remove("iAssetType");
                        // The new names begin with uppercase letters. StartsWith("s") is
                        // case-sensitive, so "Supplier" is not trimmed to "upplier" by the prefix
                        // strip that follows.
                        dtData.Columns["hsName"].ColumnName = "Supplier";
                        dtData.Columns["hcName"].ColumnName = "Company";
                        dtData.Columns["hpName"].ColumnName = "Project";
                    }
                    else
                    {
                        // Indexing a missing column returns null, and setting its ColumnName then
                        // throws, which also ends in the 500 path.
                        dtData.Columns["hcName"].ColumnName = "Company";
                        dtData.Columns["hpName"].ColumnName = "Project";
                    }
                    // Drops the first character of every column whose name starts with a lowercase
                    // s, i or f, so "sDocNo" becomes "DocNo" and "fAmount" becomes "Amount".
                    // ToList() takes a snapshot of the columns before any rename. If two columns
                    // end up with the same name, for example "sName" and "iName", the rename
                    // throws DuplicateNameException.
                    dtData.Columns.Cast<DataColumn>()
                   .Where(column => column.ColumnName.StartsWith("s") || column.ColumnName.StartsWith("i") || column.ColumnName.StartsWith("f")).ToList()
                   .ForEach(column => column.ColumnName = column.ColumnName.Substring(1));

                    response.Status = "Success";
                    response.MessageDescription = "";
                    // Newtonsoft serializes a DataTable as an array of row objects keyed by column
                    // name. ResultData therefore carries that array as a JSON string nested inside
                    // the envelope.
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    // An empty result is still HTTP 200. Clients must check Status, and ResultData
                    // then holds an empty JSON array.
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the client. The full exception text, prefixed
                // with the class and method name, goes to CreateLog below.
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }

        [SwaggerOperation(Tags = new[] { "Reports" })]
        [HttpGet]
        [Route("Assets/GetMasterReport")]
        public HttpResponseMessage GetMasterReport(int iMaster)
        {
            try
            {
                // The procedure name is built from the string that MastersName returns for
                // iMaster. For a return of "Brand" the name would be "xsp_R_GetBrandReport". No
                // parameters are sent.
                string sProcedure = "xsp_R_Get" + c.MastersName(iMaster) + "Report";

                DataTable dtData = new DataTable();
                dtData = cdb.GetDataTable(sProcedure, CommandType.StoredProcedure, null);
                if (dtData.Rows.Count > 0)
                {
                    // The column dropped depends on the master number: 48 and 49 drop iCompany, 50
                    // drops iLocation, and 51 drops iBuilding and iFloor. Any other number drops
                    // nothing here. These removals happen while the names still carry their
                    // prefix.
                    if (iMaster == 48 || iMaster == 49)
                    {
                        dtData.Columns.Remove("iCompany");
                    }
                    else if (iMaster == 50)
                    {
                        dtData.Columns.Remove("iLocation");
                    }
                    else if (iMaster == 51)
                    {
                        dtData.Columns.Remove("iBuilding");
                        dtData.Columns.Remove("iFloor");
                    }
                    // Only the s and i prefixes are stripped here, so a column such as "fRate"
                    // keeps its name.
                    dtData.Columns.Cast<DataColumn>()
                   .Where(column => column.ColumnName.StartsWith("s") || column.ColumnName.StartsWith("i")).ToList()
                   .ForEach(column => column.ColumnName = column.ColumnName.Substring(1));
                    // "Id" exists only after the strip, for example from "iId" or "sId", so this
                    // removal has to follow it.
                    dtData.Columns.Remove("Id");
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }

        [SwaggerOperation(Tags = new[] { "Reports" })]
        [HttpGet]
        [Route("Assets/GetAssetMasterReport")]
        public HttpResponseMessage GetAssetMasterReport(string FromDate, string ToDate, int Assettypeid = 0, int Companyid = 0, int Supplierid = 0, int Warehouseid = 0, int Projectid = 0,int Depreciable = 0, int Locationid = 0)
        {
            try
            {
                string sProcedure = "xsp_R_GetAssetMasterReport";
                DataTable dtData = new DataTable();
                List<SqlParameter> parameterList = new List<SqlParameter>();
                // The asset type id is sent as @aId, while @Condition goes as a fixed empty
                // string.
                parameterList.Add(new SqlParameter("@aId",Assettypeid));
                parameterList.Add(new SqlParameter("@iCompany",Companyid));
                parameterList.Add(new SqlParameter("@iSupplier", Supplierid));
                parameterList.Add(new SqlParameter("@iWarehouse", Warehouseid));
                parameterList.Add(new SqlParameter("@iProject", Projectid));
                parameterList.Add(new SqlParameter("@fDate", FromDate));
                parameterList.Add(new SqlParameter("@tDate", ToDate));
                parameterList.Add(new SqlParameter("@iLocation", Locationid));
                parameterList.Add(new SqlParameter("@Depreciable", Depreciable));
                parameterList.Add(new SqlParameter("@Condition", ""));
                dtData = cdb.GetDataTable(sProcedure, CommandType.StoredProcedure, parameterList);
                if (dtData.Rows.Count > 0)
                {
                    // This strip also covers columns beginning with lowercase b, so a flag column
                    // like "bActive" becomes "Active".
                    dtData.Columns.Cast<DataColumn>()
                   .Where(column => column.ColumnName.StartsWith("s") || column.ColumnName.StartsWith("i") || column.ColumnName.StartsWith("f") || column.ColumnName.StartsWith("b")).ToList()
                   .ForEach(column => column.ColumnName = column.ColumnName.Substring(1));
                    // Removed after the strip, so the column is found by its unprefixed name "Id".
                    dtData.Columns.Remove("Id");
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }

        [SwaggerOperation(Tags = new[] { "Reports" })]
        [HttpGet]
        [Route("Assets/GetAssetRegisterReport")]
        public HttpResponseMessage GetAssetRegisterReport(int Assetid = 0, int Companyid = 0, int Locationid = 0, int Employeeid = 0, int Warehouseid = 0, int Projectid = 0, int Departmentid = 0)
        {
            try
            {
                // This procedure takes no date range; every filter is an integer that defaults to
                // 0.
                string sProcedure = "xsp_R_GetAssetRegisterReport_Result";
                DataTable dtData = new DataTable();
                List<SqlParameter> parameterList = new List<SqlParameter>();
                parameterList.Add(new SqlParameter("@fId", Assetid));
                parameterList.Add(new SqlParameter("@iCompany", Companyid));
                parameterList.Add(new SqlParameter("@iLocation", Locationid));
                parameterList.Add(new SqlParameter("@iEmployee", Employeeid));
                parameterList.Add(new SqlParameter("@iWarehouse", Warehouseid));
                parameterList.Add(new SqlParameter("@iProject", Projectid));
                parameterList.Add(new SqlParameter("@iDepartment", Departmentid));
                dtData = cdb.GetDataTable(sProcedure, CommandType.StoredProcedure, parameterList);
                if (dtData.Rows.Count > 0)
                {
                    // Stripping first turns a column such as "iTransId" into "TransId", which is
                    // the name removed next.
                    dtData.Columns.Cast<DataColumn>()
                   .Where(column => column.ColumnName.StartsWith("s") || column.ColumnName.StartsWith("i") || column.ColumnName.StartsWith("f") || column.ColumnName.StartsWith("b")).ToList()
                   .ForEach(column => column.ColumnName = column.ColumnName.Substring(1));
                    // The call throws ArgumentException, and the request returns 500, when no
                    // column named "TransId" is left after the strip.
                    dtData.Columns.Remove("TransId");
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }

        [SwaggerOperation(Tags = new[] { "Reports" })]
        [HttpGet]
        [Route("Assets/DepreciationReport")]
        public HttpResponseMessage DepreciationReport(string FromDate, string ToDate, int AssetCategoryid = 0,string search = "")
        {
            try
            {
                string sProcedure = "xsp_r_Depreciation";
                DataTable dtData = new DataTable();
                List<SqlParameter> parameterList = new List<SqlParameter>();
                parameterList.Add(new SqlParameter("@iAssetType", AssetCategoryid));
                parameterList.Add(new SqlParameter("@Fdate", FromDate));
                parameterList.Add(new SqlParameter("@Tdate", ToDate));
                // The caller's search text goes directly to @condition as a parameter value, not
                // into the command text.
                parameterList.Add(new SqlParameter("@condition", search));
                dtData = cdb.GetDataTable(sProcedure, CommandType.StoredProcedure, parameterList);
                if (dtData.Rows.Count > 0)
                {
                    // Only the s and i prefixes are stripped in this report.
                    dtData.Columns.Cast<DataColumn>()
                   .Where(column => column.ColumnName.StartsWith("s") || column.ColumnName.StartsWith("i")).ToList()
                   .ForEach(column => column.ColumnName = column.ColumnName.Substring(1));
                    // Both renames run after the strip and only change the first letter to
                    // uppercase. "closing" and "depreciationBalance" do not start with s or i, so
                    // the strip leaves them unchanged.
                    dtData.Columns["closing"].ColumnName = "Closing";
                    dtData.Columns["depreciationBalance"].ColumnName = "DepreciationBalance";
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }

        [SwaggerOperation(Tags = new[] { "Reports" })]
        [HttpGet]
        [Route("Assets/DepreciationRegistryReport")]
        public HttpResponseMessage DepreciationRegistryReport(string FromDate, string ToDate, int iMenu, int AssetCategoryid = 0, int Assetid = 0, int Companyid = 0, int Projectid = 0, string search ="")
        {
            try
            {
                string sProcedure = "";
                // iMenu 54 selects the depreciation register and 53 the project-wise procedure.
                // Both receive the same seven parameters, and any other value leaves the name
                // empty.
                if(iMenu == 54)
                {
                    sProcedure = "xsp_R_DepreciationRegister";
                }
                else if (iMenu == 53)
                {
                    sProcedure = "xsp_R_ProjectWiseDepreciation";
                }
                DataTable dtData = new DataTable();
                List<SqlParameter> parameterList = new List<SqlParameter>();
                parameterList.Add(new SqlParameter("@iCompany", Companyid));
                parameterList.Add(new SqlParameter("@iProject", Projectid));
                parameterList.Add(new SqlParameter("@iAssetCategory", AssetCategoryid));
                parameterList.Add(new SqlParameter("@iAsset", Assetid));
                parameterList.Add(new SqlParameter("@fdate", FromDate));
                parameterList.Add(new SqlParameter("@tdate", ToDate));
                parameterList.Add(new SqlParameter("@condition", search));
                dtData = cdb.GetDataTable(sProcedure, CommandType.StoredProcedure, parameterList);
                if (dtData.Rows.Count > 0)
                {
                    // After this strip a column such as "sdocDate" would read "docDate", which
                    // begins with lowercase d.
                    dtData.Columns.Cast<DataColumn>()
                   .Where(column => column.ColumnName.StartsWith("s") || column.ColumnName.StartsWith("i") || column.ColumnName.StartsWith("f")).ToList()
                   .ForEach(column => column.ColumnName = column.ColumnName.Substring(1));
                    // Only the register procedure has the "docDate" column, so the rename is
                    // limited to iMenu 54. Indexing it for menu 53 would return null and throw.
                    if (iMenu == 54)
                    {
                        dtData.Columns["docDate"].ColumnName = "DocDate";
                    }
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }

        [SwaggerOperation(Tags = new[] { "Reports" })]
        [HttpGet]
        [Route("Assets/AssetDisposalReport")]
        public HttpResponseMessage AssetDisposalReport(string FromDate, string ToDate, int Docno=0,int Depreciable=0, int Assetid = 0, int Companyid = 0, int Projectid = 0,int Allocationid = 0, int Employeeid = 0,string search = "")
        {
            try
            {
                string sProcedure = "xsp_r_AssetDisposal";
                DataTable dtData = new DataTable();
                List<SqlParameter> parameterList = new List<SqlParameter>();
                parameterList.Add(new SqlParameter("@fId", Assetid));
                parameterList.Add(new SqlParameter("@iCompany", Companyid));
                parameterList.Add(new SqlParameter("@iProject", Projectid));
                // @iAssetType is always sent as the string "0", so no asset-type filter comes from
                // the caller.
                parameterList.Add(new SqlParameter("@iAssetType", "0"));
                parameterList.Add(new SqlParameter("@fdate", FromDate));
                parameterList.Add(new SqlParameter("@tdate", ToDate));
                parameterList.Add(new SqlParameter("@Depreciable", Depreciable));
                parameterList.Add(new SqlParameter("@DocNo", Docno));
                parameterList.Add(new SqlParameter("@iEmployee", Employeeid));
                parameterList.Add(new SqlParameter("@iAllocation", Allocationid));
                parameterList.Add(new SqlParameter("@condition", search));
                dtData = cdb.GetDataTable(sProcedure, CommandType.StoredProcedure, parameterList);
                if (dtData.Rows.Count > 0)
                {
                    // Both id columns are removed while they still carry the i prefix; after the
                    // strip they would be "TransId" and "Asset".
                    dtData.Columns.Remove("iTransId");
                    dtData.Columns.Remove("iAsset");
                    dtData.Columns.Cast<DataColumn>()
                   .Where(column => column.ColumnName.StartsWith("s") || column.ColumnName.StartsWith("i")).ToList()
                   .ForEach(column => column.ColumnName = column.ColumnName.Substring(1));
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtData);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }

        [SwaggerOperation(Tags = new[] { "Dashboard" })]
        [HttpGet]
        [Route("Assets/TotalCount")]
        public HttpResponseMessage TotalCount()
        {
            try
            {
                DataSet ds = new DataSet();
                // GetDataSet is called because the procedure returns several result sets. Each one
                // becomes a table in order.
                ds = cdb.GetDataSet("xsp_d_getTotalCount", CommandType.StoredProcedure, null);
                // Only the first table's row count decides Success or Failure. The other five are
                // named and returned whatever their row counts are.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The names map result sets by position, so the procedure must return at least
                    // six of them. With fewer, indexing throws and the request returns 500.
                    ds.Tables[0].TableName = "NewAsset";
                    ds.Tables[1].TableName = "TotalAsset";
                    ds.Tables[2].TableName = "NewGRN";
                    ds.Tables[3].TableName = "NewIssue";
                    ds.Tables[4].TableName = "NewReturn";
                    ds.Tables[5].TableName = "NewTransfer";
                    response.Status = "Success";
                    response.MessageDescription = "";
                    // Newtonsoft serializes a DataSet as one JSON object whose keys are these
                    // table names, each holding an array of rows.
                    response.ResultData = JsonConvert.SerializeObject(ds);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(ds);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }

        [SwaggerOperation(Tags = new[] { "Dashboard" })]
        [HttpGet]
        [Route("Assets/GetGraph")]
        public HttpResponseMessage GetGraph()
        {
            try
            {
                DataTable dtCategory = new DataTable();
                // Two separate calls fill the two tables, and neither call takes parameters.
                dtCategory = cdb.GetDataTable("xsp_d_getAssetCategoryValue", CommandType.StoredProcedure, null);
                DataTable dtCompany = new DataTable();
                dtCompany = cdb.GetDataTable("xsp_d_getCompanyValue", CommandType.StoredProcedure, null);
                DataSet ds = new DataSet();
                // Both tables are added before they are named. The names set afterwards become the
                // keys of the serialized DataSet.
                ds.Tables.Add(dtCategory);
                ds.Tables.Add(dtCompany);
                dtCategory.TableName = "AssetCategoryWise";
                dtCompany.TableName = "AssetCompanyWise";
                // Success needs rows in only one of the two tables. For example, 3 category rows
                // and 0 company rows still gives "Success", with an empty array under
                // "AssetCompanyWise".
                if (dtCategory.Rows.Count > 0 || dtCompany.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(ds);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(ds);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name
                    + " \n" + ex.ToString());
            }
            return responseMsg;
        }
    }
}
