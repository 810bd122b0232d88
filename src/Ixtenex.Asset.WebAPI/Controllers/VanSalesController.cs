/*
 * Serves an HTTP API over a SQL Server database of asset data: login and role-based menu lookup,
 * insert, update, delete and read actions for master records, fixed-asset saving with image
 * upload, and a set of search lookups. Nearly every action follows the same path: it builds
 * SqlParameter values from the query string or body, calls one stored procedure through the
 * ClassDB field, packs the outcome into the shared APIResponse field, and wraps that in an
 * HttpResponseMessage. Save and delete actions read back an output parameter @iRId, kept last in
 * the parameter array, and use it to choose between success, duplicate code and failure. Generic
 * master actions build their procedure name by appending Commonclass.MastersName(iMaster) to a
 * fixed prefix. Exceptions caught inside the try blocks are logged through the Log field and
 * answered with HTTP 500.
 */
using Newtonsoft.Json;
using Ixtenex.Asset.WebAPI.General;
using Ixtenex.Asset.WebAPI.Models;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Caching;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.UI.WebControls;

namespace Ixtenex.Asset.WebAPI.Controllers
{
    /// <summary>
    /// Allows cross-origin calls from any origin, with any request header and any HTTP method, so a
    /// browser page served from another host can call every action here without further CORS
    /// configuration.
    /// </summary>
    [EnableCorsAttribute("*", "*", "*")]
    public class VanSalesController : ApiController
    {

        /// <summary>
        /// Data-access helper. Every database call in this controller goes through its
        /// GetDataTable, GetDataSet or ExecuteNonQuery, always with CommandType.StoredProcedure, a
        /// procedure name and a parameter collection that may be a List, an array or null.
        /// </summary>
        ClassDB cdb = new ClassDB();
        /// <summary>
        /// Logger used by every catch block to record the controller name, the action name and the
        /// full exception text. PostAsset also uses it to record the raw asset JSON on each call.
        /// </summary>
        Log l = new Log();
        /// <summary>
        /// Envelope that most actions return. Status is set to "Success", "Failure" or "Error".
        /// MessageDescription holds user-facing text or an exception message. ResultData holds
        /// either a JSON string from JsonConvert or a numeric result as text. The object is created
        /// with the controller and written in place by whichever branch runs.
        /// </summary>
        APIResponse response = new APIResponse();
        /// <summary>
        /// Helper that supplies MastersName, which turns an iMaster number into the suffix of a
        /// procedure name, and checkvalidation, whose return value becomes the failure message when
        /// a posted model does not pass validation.
        /// </summary>
        Commonclass c = new Commonclass();
        /// <summary>
        /// Reply under construction. Each branch assigns it before returning, and the catch blocks
        /// replace it with a 500 response carrying the error envelope.
        /// </summary>
        HttpResponseMessage responseMsg;
        /// <summary>
        /// Table that GetCheckSummary returns. It is filled either from the shared memory cache or,
        /// on a cache miss, from the database.
        /// </summary>
        DataTable Summary = new DataTable();



        /// <summary>
        /// Passes a login name and password to xsp_s_UserLogin and decides the outcome from the iId
        /// column of the first returned row: the text "-1" means rejected, and anything else means
        /// accepted. The login name "sa" gets an extra password check against a configured value
        /// before that decision is made.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Security" })]
        [HttpPost, Route("Assets/UserLogin")]
        public HttpResponseMessage UserLogin(LoginModel obj)
        {

            try
            {
                String sLoginName = obj.sLoginName, sPassword = obj.sPassword;

                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                // Both posted values go to the procedure as named parameters. Apart from the "sa"
                // case below, this method does no checking of its own; it only interprets the
                // procedure's first row.
                ls.Add(new System.Data.SqlClient.SqlParameter("@sLoginName", sLoginName));
                ls.Add(new System.Data.SqlClient.SqlParameter("@sPassword", sPassword));
                dt = cdb.GetDataTable("xsp_s_UserLogin", CommandType.StoredProcedure, ls);
                // Reads the appSettings entry "wsap". It is compared only when the login name is
                // exactly "sa". The C# == operator is an ordinal, case-sensitive comparison, so
                // "SA" or "Sa" skip this check.
                string saPassword = System.Configuration.ConfigurationManager.AppSettings["wsap"];
                // For "sa", a posted password that differs from the configured value overrides the
                // database answer. The first row is rewritten to iId "-1", UserExists "Incorrect
                // UserName or PassWord" and sUserName "Failed", so the check below reports a
                // failure. Example: login "sa" with password "x" while the setting holds anything
                // else gives Status "Failure", even if the procedure returned iId 1.
                if (sLoginName == "sa" && sPassword != saPassword)
                {
                    dt.Rows[0]["UserExists"] = "Incorrect UserName or PassWord";
                    dt.Rows[0]["iId"] = "-1";
                    dt.Rows[0]["sUserName"] = "Failed";

                }
                if (dt.Rows.Count > 0)
                {
                    // The test uses the text form of iId. An int -1 returned by the procedure and
                    // the string "-1" written above both become "-1" and both count as rejection.
                    if (dt.Rows[0]["iId"].ToString() == "-1")
                    {
                        response.Status = "Failure";
                        response.MessageDescription = "Incorrect Username or Password";

                        // A rejected login still answers HTTP 200. Only Status ("Failure" here,
                        // "Success" below) tells a refused login apart from an accepted one, so
                        // clients must read the envelope, not the status code.
                        responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    }
                    else
                    {
                        response.Status = "Success";
                        response.MessageDescription = "";
                        // Every column the procedure returns is serialized. The body therefore
                        // contains JSON nested as a string inside the envelope, and the client
                        // must parse ResultData a second time to get the rows.
                        response.ResultData = JsonConvert.SerializeObject(dt);

                        responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    }
                }


                return responseMsg;
            }
            catch (Exception ex)
            {
                // Any exception in the try block ends here, whether from the database, the
                // configuration read or a missing column in the first row. The exception message
                // goes back to the client with HTTP 500, and the full exception goes to the log.
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                // GetCurrentMethod inside the action returns the action itself, so a failed login
                // is logged as "VanSalesController", a newline, "Method:UserLogin", a newline,
                // then the exception's ToString with its stack trace.
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }


        /// <summary>
        /// Returns every menu row that xsp_GetMenus produces, with no user or role input. A
        /// non-empty table gives "Success". An empty table gives Status "Failure" with "No Data",
        /// and the empty table is still serialized as "[]". Both cases use HTTP 200.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Security"  })]
        [HttpGet, Route("Assets/GetAllMenus")]
        public HttpResponseMessage GetAllMenus()
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt = cdb.GetDataTable("xsp_GetMenus", CommandType.StoredProcedure, null);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    // JsonConvert turns the DataTable into an array of row objects keyed by column
                    // name, stored as a string in ResultData.
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        /// <summary>
        /// Finds a user's menus with two procedure calls. xsp_s_GetRoleId turns the user id into a
        /// role id, then xsp_getMainMenu lists the rows for that role. If either call returns no
        /// rows, the reply is Status "Failure" with "No Data" over HTTP 200, and the second call is
        /// skipped when the first finds nothing.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Security" })]
        [HttpGet, Route("Assets/GetMenu_BasedOnUser")]
        public HttpResponseMessage GetMenu_BasedOnUser(int iUser)
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@uId", iUser));
                // The first call takes the user id as @uId. For an unknown user it returns an
                // empty table, and the method jumps to the final else without calling the menu
                // procedure.
                dt = cdb.GetDataTable("xsp_s_GetRoleId", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    // A fresh list is needed because the second procedure takes @rId rather than
                    // @uId.
                    ls = new List<System.Data.SqlClient.SqlParameter>();
                    // Only the first row's iRoleId is used. A user for whom the procedure returns
                    // several rows gets the menus of whichever role comes first. The id is sent as
                    // text, and SQL Server converts it to the procedure's parameter type.
                    ls.Add(new System.Data.SqlClient.SqlParameter("@rId", dt.Rows[0]["iRoleId"].ToString()));

                    // dt is overwritten with the menu result, so the role row is no longer
                    // available after this line. Any further use of the role id has to read it
                    // before this call.
                    dt = cdb.GetDataTable("xsp_getMainMenu", CommandType.StoredProcedure, ls);
                    if (dt.Rows.Count > 0)
                    {
                        response.Status = "Success";
                        response.MessageDescription = "";
                        response.ResultData = JsonConvert.SerializeObject(dt);

                        responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                    }
                    else
                    {
                        response.Status = "Failure";
                        response.MessageDescription = "No Data";
                        response.ResultData = JsonConvert.SerializeObject(dt);
                        responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    }
                }
                else
                {
                    // When the role lookup is empty, ResultData holds that empty role table
                    // serialized as "[]", not a menu table.
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Security" })]
        [HttpGet, Route("Assets/GetSubMenu_BasedOnUser")]
        public HttpResponseMessage GetSubMenu_BasedOnUser(int iUser,int iParent)
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@uId", iUser));
                dt = cdb.GetDataTable("xsp_s_GetRoleId", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    ls = new List<System.Data.SqlClient.SqlParameter>();
                    ls.Add(new System.Data.SqlClient.SqlParameter("@rId", dt.Rows[0]["iRoleId"].ToString()));
                    ls.Add(new System.Data.SqlClient.SqlParameter("@iParent", iParent));

                    // The reply follows the main-menu pattern: "Success" with the table as a JSON
                    // string when rows exist, otherwise "Failure" with "No Data". Both use HTTP
                    // 200.
                    dt = cdb.GetDataTable("xsp_getSubMenu", CommandType.StoredProcedure, ls);
                    if (dt.Rows.Count > 0)
                    {
                        response.Status = "Success";
                        response.MessageDescription = "";
                        response.ResultData = JsonConvert.SerializeObject(dt);

                        responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                    }
                    else
                    {
                        response.Status = "Failure";
                        response.MessageDescription = "No Data";
                        response.ResultData = JsonConvert.SerializeObject(dt);
                        responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    }
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Resolves the role as the menu lookups do, then lists action buttons through
        /// xsp_s_GetActionBtns. Unlike the menu lookups, the second call receives the user id again
        /// alongside the role id.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Security" })]
        [HttpGet, Route("Assets/GetButton_BasedOnUser")]
        public HttpResponseMessage GetButton_BasedOnUser(int iUser)
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@uId", iUser));
                dt = cdb.GetDataTable("xsp_s_GetRoleId", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    ls = new List<System.Data.SqlClient.SqlParameter>();
                    // The user id goes to both procedures under the same name, @uId, so the second
                    // list repeats it before adding @rId.
                    ls.Add(new System.Data.SqlClient.SqlParameter("@uId", iUser));
                    ls.Add(new System.Data.SqlClient.SqlParameter("@rId", dt.Rows[0]["iRoleId"].ToString()));

                    dt = cdb.GetDataTable("xsp_s_GetActionBtns", CommandType.StoredProcedure, ls);
                    if (dt.Rows.Count > 0)
                    {
                        response.Status = "Success";
                        response.MessageDescription = "";
                        response.ResultData = JsonConvert.SerializeObject(dt);

                        responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                    }
                    else
                    {
                        response.Status = "Failure";
                        response.MessageDescription = "No Data";
                        response.ResultData = JsonConvert.SerializeObject(dt);
                        responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    }
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpPost, Route("Assets/PostMaster")]
        public HttpResponseMessage PostMaster(InsMasterDetails obj)
        {
            // This is computed before the try block, so an exception thrown inside MastersName
            // propagates to Web API rather than reaching this method's catch and log.
            string sProc = "xsp_InsUp_" + c.MastersName(obj.iMaster);
            try
            {

                // iType tells the procedure which operation to perform: 1 when iId is 0 or less, 2
                // when iId is positive. Example: iId 0 gives 1, and iId 42 gives 2.
                int iType = 1;
                if (obj.iId > 0)
                    iType = 2;

                // ModelState holds the result of Web API's validation of the bound body, done
                // before the action runs. An invalid model returns Status "Failure" with the text
                // from checkvalidation over HTTP 200, and no database call is made.
                if (!ModelState.IsValid) {
                    response.Status = "Failure";
                    response.MessageDescription = c.checkvalidation(obj);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }

                // Audit dates and status are sent as 0, and the posted user id fills both
                // @iCreatedBy and @iEditedBy. @iRId must stay the last element, because its value
                // is read back by position as ls[ls.Length - 1].
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iId",Value=obj.iId },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sName",Value=obj.sName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCode",Value=obj.sCode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAltName",Value=obj.sAltName },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iStatus",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iType",Value=iType },
                                 new SqlParameter{SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                DataSet ds = new DataSet();
                // GetDataSet runs the procedure and collects any result sets it returns. The
                // DataSet is used only on the failure path below, where it is serialized into
                // ResultData.
                ds = cdb.GetDataSet(sProc, CommandType.StoredProcedure, ls);
                // An output parameter's Value is filled once the command completes. If the
                // procedure leaves @iRId as DBNull, Convert.ToInt32 throws InvalidCastException
                // and the catch answers with HTTP 500.
                int ir = Convert.ToInt32(ls[ls.Length - 1].Value);

                string s = "";
                // An ir of zero or more means success, and ir is returned as text, so ir 57 gives
                // ResultData "57". The message depends only on iId: "Inserted successfully" for 0,
                // otherwise "Updated successfully".
                if (ir >=0)
                {
                    if (obj.iId == 0)
                        s = "Inserted successfully";
                    else
                        s = "Updated successfully";
                    response.Status = "Success";
                    response.MessageDescription = s;
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    // A negative ir is a failure. -1 maps to "Code Already Exist". Any other
                    // negative value leaves MessageDescription empty. Example: ir -2 returns
                    // Status "Failure" with MessageDescription "".
                    if (ir == -1)
                        s = "Code Already Exist";
                    response.Status = "Failure";
                    response.MessageDescription = s;
                    // JsonConvert writes a DataSet as an object keyed by table name, for example
                    // {"Table":[...]} when the procedure returns one unnamed result set, or {}
                    // when it returns none.
                    response.ResultData = JsonConvert.SerializeObject(ds);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }

                return responseMsg;
            }
            catch (Exception ex)
            {
                // Exceptions from building parameters, running the procedure or converting the
                // output end here with HTTP 500 and Status "Error".
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        /// <summary>
        /// Lists all rows of the master chosen by iMaster. The table is returned directly through
        /// Ok rather than inside APIResponse, so a success body is a plain JSON array of rows,
        /// while an error body is the usual envelope with HTTP 500.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetMasterSummary")]
        public IHttpActionResult GetMasterSummary(int iUserId, int iMaster)
        {
            try
            {
                string procName = "";
                // 7 is the one number mapped by hand to the Conditions procedures.
                // GetMasterDetails and GetCheckSummary make the same special case, so a change
                // here must be repeated in all three places.
                if (iMaster == 7)
                    procName = "xsp_view_Conditions";
                else
                    procName = "xsp_view_" + c.MastersName(iMaster);

                // An empty list rather than null is passed, so the procedure receives no
                // parameters.
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                System.Data.DataTable dt = new System.Data.DataTable();
                dt = cdb.GetDataTable(procName, CommandType.StoredProcedure, ls);
                // Removes the first character of every column name before the table is returned.
                // For example, "sName" becomes "Name" and "iId" becomes "Id". Columns from these
                // view procedures therefore need a one-character prefix, or the client-facing keys
                // lose their real first letter. ToList takes a snapshot of the columns before the
                // rename loop runs.
                dt.Columns.Cast<DataColumn>().ToList().ForEach(column => column.ColumnName = column.ColumnName.Substring(1));
                

                // Ok hands the DataTable to Web API's JSON formatter, which writes an array of row
                // objects under the renamed keys, such as [{"Id":1,"Name":"..."}].
                return Ok(dt);
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                // ResponseMessage wraps the prepared HttpResponseMessage so the error envelope can
                // be returned from an action whose return type is IHttpActionResult.
                return ResponseMessage(responseMsg);
            }
        }

        /// <summary>
        /// Fetches the row or rows of one master record. The procedure is "xsp_view_Edit_" plus
        /// MastersName(iMaster), or xsp_view_Edit_Conditions for iMaster 7. The reply uses the
        /// usual envelope, with the table as a JSON string, or "No Data" when nothing matches.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetMasterDetails")]
        public HttpResponseMessage GetMasterDetails(int iId, int iMaster)
        {
            try
            {
                string procName = "";
                if (iMaster == 7)
                    procName = "xsp_view_Edit_Conditions";
                else
                    procName = "xsp_view_Edit_" + c.MastersName(iMaster);
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                // Parameter names must match the procedure. iMaster 5 is the one master whose
                // procedure receives the id as @fid; every other master gets @iId. Example:
                // iMaster 5 with iId 12 sends @fid = 12.
                if (iMaster == 5)
                    ls.Add(new System.Data.SqlClient.SqlParameter("@fid", iId));
                else
                    ls.Add(new System.Data.SqlClient.SqlParameter("@iId", iId));
                dt = cdb.GetDataTable(procName, CommandType.StoredProcedure, ls);
                // An id with no matching record is not treated as an error: it returns Status
                // "Failure", "No Data" and ResultData "[]" over HTTP 200.
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData =JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        /// <summary>
        /// Deletes a master record through "xsp_Web_delete_" plus MastersName(iMaster). The id
        /// arrives as a string and is sent to the procedure as VarChar text.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/DeleteMaster")]
        public HttpResponseMessage DeleteMaster(String iId, int iUserId,int iMaster)
        {
            try
            {            
                string sProc = "xsp_Web_delete_" + c.MastersName(iMaster);

                // Only the id and the output @iRId are sent. The output must stay the last
                // element, because it is read back by position.
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iId",Value=iId},
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                // ExecuteNonQuery's return value is only echoed back in ResultData. Whether the
                // delete succeeded is decided solely by the @iRId output.
                int ir = cdb.ExecuteNonQuery(sProc, CommandType.StoredProcedure, ls);
                int Rid = Convert.ToInt32(ls[ls.Length - 1].Value);
                // The threshold here differs from the save actions: only an Rid greater than zero
                // is success. Example: Rid 1 gives "Deleted", while Rid 0 or any negative value
                // gives "Can't Delete", both over HTTP 200.
                if (Rid > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "Deleted";
                    response.ResultData = ir.ToString(); 
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "Can't Delete";
                    response.ResultData = ir.ToString(); 
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }

                return responseMsg;
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks, this one reports Status "Failure" rather than
                // "Error" and sets ResultData to "-1", still with HTTP 500.
                response.Status = "Failure";
                response.MessageDescription = ex.Message;
                response.ResultData = "-1";
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Saves a fixed asset from a multipart/form-data request. The first form field holds the
        /// asset as JSON, and attached files are images kept under the configured image folder. The
        /// steps run in this order: check each named file, parse and validate the JSON, call
        /// xsp_InsUp_FixedAsset, then write the files to disk. The action declares no parameters
        /// because Web API has no default formatter for multipart bodies, so the raw request is
        /// read instead.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpPost, Route("Assets/PostAsset")]
        public HttpResponseMessage PostAsset()
        {

            try
            {
                // HttpContext.Current gives the ASP.NET request with ready-parsed Files and Form
                // collections. It is null when the API is not hosted on System.Web.
                var httpRequest = HttpContext.Current.Request;
                // The appSettings value "Imgpath" and "Asset/" are joined by plain concatenation,
                // so the setting must end with a path separator. Example: "uploads/" gives
                // "uploads/Asset/".
                string path = ConfigurationManager.AppSettings["Imgpath"]+ "Asset/";
                // With no files attached, all checks are skipped and the request goes straight to
                // the JSON.
                if (httpRequest.Files.Count > 0)
                {
                    // The folder is created before any file is checked, so it can exist even when
                    // the request is later rejected.
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    for (int iFiles = 0; iFiles < httpRequest.Files.Count; iFiles++)
                    {
                        HttpPostedFile postedFile = httpRequest.Files[iFiles];
                        // Entries with an empty file name, such as a file input sent with nothing
                        // selected, are skipped here and in the save loop.
                        if(httpRequest.Files[iFiles].FileName!="")
                        {
                            // Path.GetFileName keeps only the last segment of the name the client
                            // sent. For example, "C:\pics\car.PNG" becomes "car.PNG", placed
                            // directly in the asset folder.
                            string filepath = path + Path.GetFileName(httpRequest.Files[iFiles].FileName);
                            string ext = Path.GetExtension(filepath).ToLower();
                            // The extension is lowercased first, so ".PNG" passes as ".png". Only
                            // .jpg, .jpeg, .png, .gif and .bmp are accepted, and a file with the
                            // same name already in the folder rejects the request as well. The
                            // first offending file ends the action with "Failure" over HTTP 200,
                            // before the JSON is read or anything is stored. When both conditions
                            // hold, the message reports "File already exists".
                            if ((ext != ".jpg" && ext != ".jpeg" && ext != ".png" && ext != ".gif" && ext != ".bmp") || File.Exists(filepath))
                            {
                                response.Status = "Failure";
                                response.MessageDescription = File.Exists(filepath) ? "File already exists" : "Invalid file type";
                                responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                                return responseMsg;
                            }

                        }
                    }

                }
                
                // Form[0] is the first non-file form field, and it must carry the asset JSON. A
                // request without form fields throws here, and the catch answers with HTTP 500.
                var json = httpRequest.Form[0];
                // JsonConvert fills FixedAssetModel from the JSON. Properties the JSON leaves out
                // keep their default values, such as 0 for numbers and null for strings.
                FixedAssetModel obj = JsonConvert.DeserializeObject<FixedAssetModel>(json);
                 // The raw JSON is logged on every call, before validation and before any database
                 // work.
                 l.CreateLog("obj=" + json);
                // A missing image path is replaced with an empty string, so @sImagePath never
                // carries null.
                if (obj.sImagePath == null)
                    obj.sImagePath = "";
                // Uses the same rule as the other save actions: iType 1 for an iId of 0 or less, 2
                // for a positive iId.
                int iType = 1;
                if (obj.iId > 0)
                    iType = 2;

                // Validate runs the model's validation rules and adds any errors to ModelState. It
                // has to be called explicitly because the object was deserialized by hand rather
                // than bound by Web API, so ModelState would otherwise hold no entries for it.
                Validate(obj);
                if (!ModelState.IsValid)
                {
                    response.Status = "Failure";
                    response.MessageDescription = c.checkvalidation(obj);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }

                // Forty-three parameters, named to match xsp_InsUp_FixedAsset. Several fields
                // whose names start with "i", such as @iPurchaseDate, @iAssetAc and
                // @iDisposalGain, are sent as VarChar text. The output @iRId is last and must stay
                // last, because it is read by position.
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iId",Value=obj.iId },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sName",Value=obj.sName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCode",Value=obj.sCode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAltName",Value=obj.sAltName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sBarcode",Value=obj.sBarcode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sRegNo",Value=obj.sRegNo },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iAssetType",Value=obj.iAssetType },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCompany",Value=obj.iCompany },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iLocation",Value=obj.iLocation },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iSupplier",Value=obj.iSupplier },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iWarehouse",Value=obj.iWarehouse },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iProject",Value=obj.iProject },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iPurchaseDate",Value=obj.iPurchaseDate },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@fPurchaseValue",Value=obj.fPurchaseValue },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@fCumDeprValue",Value=obj.fCumDeprValue },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@fInsuredValue",Value=obj.fInsuredValue },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@fScrapValue",Value=obj.fScrapValue },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@fITDeprRate",Value=obj.fITDeprRate },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@fITAccr",Value=obj.fITAccr },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sImagePath",Value=obj.sImagePath },
                                 new SqlParameter{ SqlDbType=SqlDbType.Bit,Direction=ParameterDirection.Input,ParameterName="@bDepreciable",Value=obj.bDepreciable },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iStatus",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iType",Value=iType },

                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iDepreciation",Value=obj.iDepreciation },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iUnitOfUsage",Value=obj.iUnitOfUsage },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@fLifePeriod",Value=obj.fLifePeriod },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iDateOfCommencement",Value=obj.iDateOfCommencement },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iWriteOfPeriodYr",Value=obj.iWriteOfPeriodYr },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iWriteOfPeriodMonth",Value=obj.iWriteOfPeriodMonth },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iAssetAc",Value=obj.iAssetAc },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iAccumDeprAc",Value=obj.iAccumDeprAc },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iDeprPLAc",Value=obj.iDeprPLAc },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iDisposalGain",Value=obj.iDisposalGain},
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@iDisposalLoss",Value=obj.iDisposalLoss },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sModel",Value=obj.sModel},
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sMake",Value=obj.sMake },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sDateYear",Value=obj.sDateYear},
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sSection",Value=obj.sSection },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@qty",Value=obj.fQty},
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iAssetSub",Value=obj.iAssetSubCategory },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sInvNo",Value=obj.sInvNo},

                                 new SqlParameter{SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                DataSet ds = new DataSet();
                string sProc = "xsp_InsUp_FixedAsset";
                ds = cdb.GetDataSet(sProc, CommandType.StoredProcedure, ls);
                // Follows the same result convention as the generic save actions: zero or more
                // means success, -1 means a duplicate code.
                int ir = Convert.ToInt32(ls[ls.Length - 1].Value);

                string s = "";
                // On success ir is returned as text, so ir 125 gives ResultData "125". The message
                // again depends on iId: 0 for an insert, anything else for an update.
                if (ir >= 0)
                {
                    // the images are stored only once the asset they belong to is saved
                    for (int iFiles = 0; iFiles < httpRequest.Files.Count; iFiles++)
                        if (httpRequest.Files[iFiles].FileName != "")
                            httpRequest.Files[iFiles].SaveAs(path + Path.GetFileName(httpRequest.Files[iFiles].FileName));
                    if (obj.iId == 0)
                        s = "Inserted successfully";
                    else
                        s = "Updated successfully";
                    response.Status = "Success";
                    response.MessageDescription = s;
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    if (ir == -1)
                        s = "Code Already Exist";
                    response.Status = "Failure";
                    response.MessageDescription = s;
                    // On failure this action returns ir as text in ResultData, for example "-1"
                    // for a duplicate code, rather than the serialized DataSet that the generic
                    // save actions return.
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }

                return responseMsg;
            }
            catch (Exception ex)
            {
                // An exception here can come before or after the procedure call. If it comes
                // after, the record may already be saved even though the reply is "Error".
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetDeprPLAc")]
        public HttpResponseMessage GetDeprPLAc(int iSearch, string searchText = null)
        {
            try
            {
                // A missing searchText becomes "", so @Condition always carries a string. A
                // SqlParameter whose Value is null is not sent at all, and a procedure without a
                // default for it would then fail.
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                // The C# code does not interpret @iType; the mode numbers passed in iSearch mean
                // whatever the procedure makes of them. Example: ?iSearch=1&searchText=ab sends
                // "ab" and 1.
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                dt = cdb.GetDataTable("xsp_view_DeprPLAc", CommandType.StoredProcedure, ls);
                // An empty result is not an error. The reply is Status "Failure",
                // MessageDescription "No Data" and ResultData "[]", all over HTTP 200.
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Uses the same lookup pattern as GetDeprPLAc against xsp_view_AccumDeprAc. Because
        /// iSearch has no default, a request that omits it matches no action, and Web API answers
        /// before this code runs.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetAccumDepr")]
        public HttpResponseMessage GetAccumDepr(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // @Condition and @iType are sent to the procedure by name, so the order in which
                // they are added to the list does not matter to SQL Server.
                dt = cdb.GetDataTable("xsp_view_AccumDeprAc", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetDepreciation")]
        public HttpResponseMessage GetDepreciation(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // Rows come back unchanged as a JSON string in ResultData, with the procedure's
                // own column names; unlike GetMasterSummary, there is no renaming here.
                dt = cdb.GetDataTable("xsp_view_AssetAc", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Location lookup through xsp_t_GetTransLocation. Only the two standard parameters are
        /// sent. The usual envelope comes back, with "No Data" for an empty result.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetLocation")]
        public HttpResponseMessage GetLocation(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // Example: Assets/GetLocation?iSearch=2&searchText=North sends @Condition "North"
                // and @iType 2.
                dt = cdb.GetDataTable("xsp_t_GetTransLocation", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Company lookup through xsp_t_GetTransCompany, with the same two parameters and the same
        /// reply pattern as the other lookups.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetCompany")]
        public HttpResponseMessage GetCompany(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // The company rows returned here supply the iCompany values that GetProject,
                // GetWarehouse and GetAsset take as a required argument.
                dt = cdb.GetDataTable("xsp_t_GetTransCompany", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Asset-type lookup through xsp_t_GetTransAssetType. A null searchText is normalized to ""
        /// as in the other lookups.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetAssetType")]
        public HttpResponseMessage GetAssetType(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // Both parameters go to the procedure by name. An unmatched search returns
                // "Failure" with ResultData "[]" over HTTP 200, not an error status.
                dt = cdb.GetDataTable("xsp_t_GetTransAssetType", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Supplier lookup through xsp_t_GetTransSupplier, with the same two parameters, the same
        /// normalization of searchText and the same envelope.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetSupplier")]
        public HttpResponseMessage GetSupplier(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // Example: ?iSearch=1&searchText= binds an empty query value to searchText, which
                // is then sent as @Condition.
                dt = cdb.GetDataTable("xsp_t_GetTransSupplier", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetAssetSubCategory")]
        public HttpResponseMessage GetAssetSubCategory(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // The reply wraps the table as a JSON string, or "[]" with "No Data" when nothing
                // matches.
                dt = cdb.GetDataTable("xsp_t_GetTransAssetSubCategory", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetProject")]
        public HttpResponseMessage GetProject(int iSearch, int iCompany, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));
                // Example: ?iSearch=0&iCompany=3&searchText=A sends "A", 0 and 3 under their
                // parameter names.
                ls.Add(new System.Data.SqlClient.SqlParameter("@iCompany", iCompany));

                dt = cdb.GetDataTable("xsp_t_GetTransProject", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Warehouse lookup with the same three parameters as GetProject, sent to
        /// xsp_t_GetTransWarehouse.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetWarehouse")]
        public HttpResponseMessage GetWarehouse(int iSearch,int iCompany, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));
                // iCompany has no default. A request without it does not bind to this action, so
                // the procedure is never reached with a missing company.
                ls.Add(new System.Data.SqlClient.SqlParameter("@iCompany", iCompany));

                dt = cdb.GetDataTable("xsp_t_GetTransWarehouse", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpPost, Route("Assets/PostRoom")]
        public HttpResponseMessage PostRoom(Room obj)
        {
            string sProc = "xsp_InsUp_Room";
            try
            {

                int iType = 1;
                if (obj.iId > 0)
                    iType = 2;

                if (!ModelState.IsValid)
                {
                    response.Status = "Failure";
                    response.MessageDescription = c.checkvalidation(obj);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }

                // @iBuilding and @iFloor sit just before @iRId, which must remain last for the
                // positional read below.
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iId",Value=obj.iId },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sName",Value=obj.sName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCode",Value=obj.sCode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAltName",Value=obj.sAltName },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iStatus",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iType",Value=iType },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iBuilding",Value = (obj.iBuilding) },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iFloor",Value = (obj.iFloor) },
                                 new SqlParameter{SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                DataSet ds = new DataSet();
                ds = cdb.GetDataSet(sProc, CommandType.StoredProcedure, ls);
                // ir decides the reply: zero or more is success and is returned as text, -1 is a
                // duplicate code, and any other negative value is a failure with an empty message.
                int ir = Convert.ToInt32(ls[ls.Length - 1].Value);

                string s = "";
                if (ir >= 0)
                {
                    if (obj.iId == 0)
                        s = "Inserted successfully";
                    else
                        s = "Updated successfully";
                    response.Status = "Success";
                    response.MessageDescription = s;
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    // On failure the serialized DataSet goes into ResultData, as in PostMaster.
                    if (ir == -1)
                        s = "Code Already Exist";
                    response.Status = "Failure";
                    response.MessageDescription = s;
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
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetFloor")]
        public HttpResponseMessage GetFloor(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // An empty result gives "Failure" with "No Data" and ResultData "[]" over HTTP
                // 200.
                dt = cdb.GetDataTable("xsp_t_GetTransFloor", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Building lookup through xsp_t_GetTransBuilding, following the same lookup pattern as
        /// GetFloor and GetRoom.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetBuilding")]
        public HttpResponseMessage GetBuilding(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // The rows are returned as a JSON string in ResultData, with the procedure's
                // column names kept as they are.
                dt = cdb.GetDataTable("xsp_t_GetTransBuilding", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpPost, Route("Assets/PostAssetCategory")]
        public HttpResponseMessage PostAssetCategory(AssetCategory obj)
        {
            string sProc = "xsp_InsUp_AssetCategory";
            try
            {

                int iType = 1;
                if (obj.iId > 0)
                    iType = 2;

                if (!ModelState.IsValid)
                {
                    response.Status = "Failure";
                    response.MessageDescription = c.checkvalidation(obj);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }

                // bDepreciable maps to the bit parameter placed just before @iRId, and @iRId must
                // stay last.
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iId",Value=obj.iId },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sName",Value=obj.sName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCode",Value=obj.sCode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAltName",Value=obj.sAltName },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iStatus",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iType",Value=iType },
                                 new SqlParameter{ SqlDbType=SqlDbType.Bit,Direction=ParameterDirection.Input,ParameterName="@bDepreciable",Value=obj.bDepreciable },
                                 new SqlParameter{SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                DataSet ds = new DataSet();
                ds = cdb.GetDataSet(sProc, CommandType.StoredProcedure, ls);
                // Follows the same result handling as the other save actions: a non-negative ir is
                // success, -1 means "Code Already Exist", and other negatives fail with an empty
                // message.
                int ir = Convert.ToInt32(ls[ls.Length - 1].Value);

                string s = "";
                if (ir >= 0)
                {
                    if (obj.iId == 0)
                        s = "Inserted successfully";
                    else
                        s = "Updated successfully";
                    response.Status = "Success";
                    response.MessageDescription = s;
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    if (ir == -1)
                        s = "Code Already Exist";
                    response.Status = "Failure";
                    response.MessageDescription = s;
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
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }


        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpPost, Route("Assets/PostBuilding")]
        public HttpResponseMessage PostBuilding(Building obj)
        {
            string sProc = "xsp_InsUp_Building";
            try
            {

                int iType = 1;
                if (obj.iId > 0)
                    iType = 2;

                if (!ModelState.IsValid)
                {
                    response.Status = "Failure";
                    response.MessageDescription = c.checkvalidation(obj);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }

                // @iLocation sits directly before the output @iRId, which must stay last.
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iId",Value=obj.iId },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sName",Value=obj.sName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCode",Value=obj.sCode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAltName",Value=obj.sAltName },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iStatus",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iType",Value=iType },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iLocation",Value=obj.iLocation },
                                 new SqlParameter{SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                DataSet ds = new DataSet();
                ds = cdb.GetDataSet(sProc, CommandType.StoredProcedure, ls);
                // The returned id is read after GetDataSet completes. It is reported as text on
                // success, and the DataSet is serialized on failure.
                int ir = Convert.ToInt32(ls[ls.Length - 1].Value);

                string s = "";
                if (ir >= 0)
                {
                    if (obj.iId == 0)
                        s = "Inserted successfully";
                    else
                        s = "Updated successfully";
                    response.Status = "Success";
                    response.MessageDescription = s;
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    if (ir == -1)
                        s = "Code Already Exist";
                    response.Status = "Failure";
                    response.MessageDescription = s;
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
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }


        }

        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpPost, Route("Assets/PostAccount")]
        public HttpResponseMessage PostAccount(Account obj)
        {
            string sProc = "xsp_InsUp_Account";
            try
            {

                int iType = 1;
                if (obj.iId > 0)
                    iType = 2;

                if (!ModelState.IsValid)
                {
                    response.Status = "Failure";
                    response.MessageDescription = c.checkvalidation(obj);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }

                // @sMailId is filled from obj.sMail, so the model property and the procedure
                // parameter have different names. @iCreditLimit is typed Float even though its
                // name starts with "i".
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iId",Value=obj.iId },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sName",Value=obj.sName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCode",Value=obj.sCode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAltName",Value=obj.sAltName },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iAcType",Value=obj.iAcType },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreditDays",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@iCreditLimit",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iStatus",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iType",Value=iType },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAddress1",Value=obj.sAddress1 },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAddress2",Value=obj.sAddress2 },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCity",Value=obj.sCity },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sPhone",Value=obj.sPhone },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sMailId",Value=obj.sMail },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sFax",Value=obj.sFax },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sContactPerson",Value=obj.sContactPerson },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sTRNNo",Value=obj.sTRNNo },
                                 new SqlParameter{SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                DataSet ds = new DataSet();
                ds = cdb.GetDataSet(sProc, CommandType.StoredProcedure, ls);
                // Example: a new account (iId 0) whose procedure returns ir 310 gets "Inserted
                // successfully" with ResultData "310".
                int ir = Convert.ToInt32(ls[ls.Length - 1].Value);

                string s = "";
                if (ir >= 0)
                {
                    if (obj.iId == 0)
                        s = "Inserted successfully";
                    else
                        s = "Updated successfully";
                    response.Status = "Success";
                    response.MessageDescription = s;
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    if (ir == -1)
                        s = "Code Already Exist";
                    response.Status = "Failure";
                    response.MessageDescription = s;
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
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }


        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpPost, Route("Assets/PostProject")]
        public HttpResponseMessage PostProject(Project obj)
        {
            string sProc = "xsp_InsUp_Project";
            try
            {

                // Validation is checked before any parameter is built; an invalid model returns
                // "Failure" over HTTP 200 without touching the database.
                if (!ModelState.IsValid)
                {
                    response.Status = "Failure";
                    response.MessageDescription = c.checkvalidation(obj);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }

                // Ten parameters, with the output @iRId last for the positional read.
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iId",Value=obj.iId },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sName",Value=obj.sName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCode",Value=obj.sCode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAltName",Value=obj.sAltName },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCompany",Value=obj.iCompany },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@Longitude",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Float,Direction=ParameterDirection.Input,ParameterName="@Latitude",Value=0 },
                                 new SqlParameter{SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                DataSet ds = new DataSet();
                ds = cdb.GetDataSet(sProc, CommandType.StoredProcedure, ls);
                int ir = Convert.ToInt32(ls[ls.Length - 1].Value);

                string s = "";
                if (ir >= 0)
                {
                    if (obj.iId == 0)
                        s = "Inserted successfully";
                    else
                        s = "Updated successfully";
                    response.Status = "Success";
                    response.MessageDescription = s;
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    if (ir == -1)
                        s = "Code Already Exist";
                    response.Status = "Failure";
                    response.MessageDescription = s;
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
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }


        }
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpPost, Route("Assets/PostWarehouse")]
        public HttpResponseMessage PostWarehouse(Warehouse obj)
        {
            string sProc = "xsp_InsUp_Warehouse";
            try
            {
                int iType = 1;
                if (obj.iId > 0)
                    iType = 2;

                if (!ModelState.IsValid)
                {
                    response.Status = "Failure";
                    response.MessageDescription = c.checkvalidation(obj);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }

                // The company id comes from the body; @iRId must stay the final element.
                SqlParameter[] ls = new SqlParameter[] {
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iId",Value=obj.iId },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sName",Value=obj.sName },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sCode",Value=obj.sCode },
                                 new SqlParameter{ SqlDbType=SqlDbType.VarChar,Direction=ParameterDirection.Input,ParameterName="@sAltName",Value=obj.sAltName },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCreatedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedOn",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iEditedBy",Value=obj.iUser },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iStatus",Value=0 },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iType",Value=iType },
                                 new SqlParameter{ SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Input,ParameterName="@iCompany",Value=obj.iCompany },
                                 new SqlParameter{SqlDbType=SqlDbType.Int,Direction=ParameterDirection.Output,ParameterName="@iRId",Value=0 }
                               };

                DataSet ds = new DataSet();
                ds = cdb.GetDataSet(sProc, CommandType.StoredProcedure, ls);
                int ir = Convert.ToInt32(ls[ls.Length - 1].Value);

                string s = "";
                if (ir >= 0)
                {
                    if (obj.iId == 0)
                        s = "Inserted successfully";
                    else
                        s = "Updated successfully";
                    response.Status = "Success";
                    response.MessageDescription = s;
                    response.ResultData = ir.ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    if (ir == -1)
                        s = "Code Already Exist";
                    response.Status = "Failure";
                    response.MessageDescription = s;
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
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }


        }

        /// <summary>
        /// Account-type lookup through xsp_GetAccountType, with the same two parameters and reply
        /// as the other lookups.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetAccountType")]
        public HttpResponseMessage GetAccountType(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // The rows are serialized into ResultData; an empty result gives "No Data" over
                // HTTP 200.
                dt = cdb.GetDataTable("xsp_GetAccountType", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetAsset")]
        public HttpResponseMessage GetAsset(int iSearch, int iCompany,int iDocType, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                // The parameters are added in a different order from the method signature. This is
                // harmless because SqlClient passes stored-procedure parameters by name.
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iDocType", iDocType));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iCompany", iCompany));

                dt = cdb.GetDataTable("xsp_t_GetTransFixedAsset", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetRoom")]
        public HttpResponseMessage GetRoom(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // An empty table gives "Failure" and "No Data" with ResultData "[]".
                dt = cdb.GetDataTable("xsp_t_GetTransRoom", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        /// <summary>
        /// Department lookup through xsp_t_GetTransDepartment, following the usual lookup pattern.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetDepartment")]
        public HttpResponseMessage GetDepartment(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // Example: ?iSearch=1 sends @Condition "" and @iType 1, and the procedure's rows
                // come back as a JSON string.
                dt = cdb.GetDataTable("xsp_t_GetTransDepartment", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        /// <summary>
        /// Allocation-type lookup. Both arguments are optional, with iSearch defaulting to 1, so
        /// the bare route Assets/GetAllocationType with no query string matches this action. The
        /// reply uses the same envelope as the other lookups.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetAllocationType")]
        public HttpResponseMessage GetAllocationType(int iSearch=1, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                dt = cdb.GetDataTable("xsp_t_GetAllocationType", CommandType.StoredProcedure, null);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        /// <summary>
        /// Returns a summary table through a cache shared by the whole application. The entry lives
        /// under a fixed key for ten minutes from the moment it is added. Like GetMasterSummary,
        /// the table is returned through Ok without the envelope, but its column names are not
        /// shortened.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Test" })]
        [HttpGet, Route("Assets/GetCheckSummary")]
        public IHttpActionResult GetCheckSummary(int iUserId, int iMaster, int displaylength, int pageno)
        {
            try
            {
                // MemoryCache.Default is one cache per application domain, shared by all requests
                // and controller instances. Entries stay until they expire or the application
                // restarts.
                ObjectCache cache = MemoryCache.Default;
                string procName = "";
                if (iMaster == 7)
                    procName = "xsp_view_Conditions";
                else
                    procName = "xsp_view_" + c.MastersName(iMaster);

                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();

                // The key is a constant, so it does not vary with any of the action's arguments.
                // All callers read and fill the same single entry.
                string cacheKeyName = "myCachedDataTable";
                if (cache.Contains(cacheKeyName))
                {
                    // On a hit, the DataTable object stored in the cache is handed out.
                    // MemoryCache keeps the object itself, so every caller within the ten minutes
                    // receives the same instance.
                    DataTable cachedDataTable = (DataTable)cache[cacheKeyName];
                    Summary = cachedDataTable;
                }
                else
                {
                    Summary = cdb.GetDataTable("xsp_view_Conditions", CommandType.StoredProcedure, ls);
                    // The expiry is absolute. An entry added at minute 0 is dropped at minute 10
                    // however often it is read. Add does not replace an existing entry, so if two
                    // requests miss at the same time, the first table stays cached while the
                    // second request still returns its own freshly loaded table.
                    cache.Add(cacheKeyName, Summary, DateTimeOffset.Now.AddMinutes(10));
                }
                // Ok serializes the table as a JSON array of rows with the procedure's own column
                // names.
                return Ok(Summary);
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                // Errors are returned in the usual envelope, wrapped by ResponseMessage because
                // the action returns IHttpActionResult.
                return ResponseMessage(responseMsg);
            }
        }

        /// <summary>
        /// Employee lookup through xsp_t_GetTransEmployee, with the standard pair of search
        /// parameters and the usual envelope.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Master" })]
        [HttpGet, Route("Assets/GetEmployee")]
        public HttpResponseMessage GetEmployee(int iSearch, string searchText = null)
        {
            try
            {
                if (searchText == null) searchText = "";
                System.Data.DataTable dt = new System.Data.DataTable();
                List<System.Data.SqlClient.SqlParameter> ls = new List<System.Data.SqlClient.SqlParameter>();
                ls.Add(new System.Data.SqlClient.SqlParameter("@Condition", searchText));
                ls.Add(new System.Data.SqlClient.SqlParameter("@iType", iSearch));

                // Example: ?iSearch=2&searchText=Ali sends @Condition "Ali" and @iType 2. An empty
                // result gives "No Data" with "[]".
                dt = cdb.GetDataTable("xsp_t_GetTransEmployee", CommandType.StoredProcedure, ls);
                if (dt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dt);

                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);

                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
    }
}
