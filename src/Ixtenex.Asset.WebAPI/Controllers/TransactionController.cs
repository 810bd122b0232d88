/*
 * Serves the asset transaction HTTP endpoints: goods receipt, issue and transfer, depreciation and
 * disposal. Each action turns query or body values into SqlParameters, runs one or more stored
 * procedures through the ClassDB field, and fills the APIResponse field before wrapping it in the
 * reply. Posting actions flatten the request model into DataTables whose column order follows SQL
 * table types, and choose between add and update by whether the incoming transaction id is zero.
 * Most read actions choose procedures by document type, with 6 and 7 going to procedures named for
 * depreciation and disposal, and serialize the result tables with Json.NET into ResultData. Every
 * action catches all exceptions, answers 500 with the exception message, and passes the exception
 * text to CreateLog.
 */
using Ixtenex.Asset.WebAPI.General;
using Ixtenex.Asset.WebAPI.Models;
using Newtonsoft.Json;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Reflection;

namespace Ixtenex.Asset.WebAPI.Controllers
{
    /// <summary>
    /// Allows cross-origin calls from any origin, with any header and any HTTP method, on every
    /// action of this controller.
    /// </summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class TransactionController : ApiController
    {
        /// <summary>
        /// Data-access helper behind every action: all database work here goes through its
        /// GetDataTable, GetDataSet and ExecuteNonQuery calls, always with
        /// CommandType.StoredProcedure.
        /// </summary>
        private ClassDB cdb = new ClassDB();
        private Log l = new Log();
        /// <summary>
        /// Response envelope that each action fills before wrapping it. Web API creates a
        /// controller per request, so this instance is not shared between requests. A field that an
        /// action leaves unset keeps its initial value.
        /// </summary>
        private APIResponse response = new APIResponse();
        Commonclass c = new Commonclass();

        /// <summary>
        /// Holds the reply each action builds; every path assigns it and then returns it, either
        /// directly or wrapped with ResponseMessage.
        /// </summary>
        HttpResponseMessage responseMsg;
        /// <summary>
        /// Saves a goods-receipt transaction through xsp_t_AddGR or xsp_t_UpdateGR from one header
        /// and a list of lines. The request is split into five DataTables, one per SQL table type,
        /// and all five are sent together as structured parameters. On success the first cell of
        /// the procedure's first result table comes back as ResultData with 200.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpPost]
        [Route("Assets/PostTrans")]
        public HttpResponseMessage PostTrans(TransViewModel obj)
        {
            try
            {
                // Logs the raw request as JSON before any processing, so the payload is recorded
                // even when a later step throws.
                l.CreateLog(JsonConvert.SerializeObject(obj));
                // Header table. Structured parameters built from a DataTable are matched to the
                // SQL table type by column position, not by name, so these Columns.Add calls must
                // stay in the order of [dbo].[t_t_Trans_Type].
                DataTable dt_t_Trans_Type = new DataTable();
                dt_t_Trans_Type.Columns.Add("iTransId", typeof(int));
                dt_t_Trans_Type.Columns.Add("iDocNo", typeof(int));
                dt_t_Trans_Type.Columns.Add("iDocType", typeof(int));
                // The date column is text, so the procedure receives the iDate string exactly as
                // the client sent it.
                dt_t_Trans_Type.Columns.Add("iDate", typeof(string));
                dt_t_Trans_Type.Columns.Add("iAccount", typeof(int));
                dt_t_Trans_Type.Columns.Add("iApproved", typeof(int));
                dt_t_Trans_Type.Columns.Add("iSuspended", typeof(int));
                // The audit columns are int. The row added below puts 0 in every On column and the
                // requesting user in both CreatedBy and ModifiedBy.
                dt_t_Trans_Type.Columns.Add("iCreatedOn", typeof(int));
                dt_t_Trans_Type.Columns.Add("iCreatedBy", typeof(int));
                dt_t_Trans_Type.Columns.Add("iModifiedOn", typeof(int));
                dt_t_Trans_Type.Columns.Add("iModifiedBy", typeof(int));
                dt_t_Trans_Type.Columns.Add("iApprovedOn", typeof(int));
                dt_t_Trans_Type.Columns.Add("iApprovedBy", typeof(int));

                // Extension table that carries only the narration, in a single row keyed by the
                // same transaction id as the header.
                DataTable dt_te_Trans_Type = new DataTable();
                dt_te_Trans_Type.Columns.Add("iTransId", typeof(int));
                dt_te_Trans_Type.Columns.Add("sNarration", typeof(string));
                dt_te_Trans_Type.Rows.Add(obj.iTransId, obj.sNarration);

                // Line table with one row per TransBody item. Each row is stamped with the
                // header's iTransId, which is 0 on insert, so header and lines share the id the
                // client sent.
                DataTable dt_t_TransDetails_Type = new DataTable();
                dt_t_TransDetails_Type.Columns.Add("iTransDtId", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTransId", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iFixedAsset", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag1", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag2", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag3", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag4", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag5", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag6", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag7", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag8", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag9", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag10", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iApproved", typeof(int));
                int iapprove = 1;

                foreach (TransBody item in obj.TransBody)
                {
                    // Values are positional and must follow the column order above. iTransId is
                    // taken from the header, not from the line.
                    dt_t_TransDetails_Type.Rows.Add(item.iTransDtId, obj.iTransId, item.iFixedAsset, item.iTag1, item.iTag2, item.iTag3, item.iTag4, item.iTag5, item.iTag6, item.iTag7, item.iTag8, item.iTag9, item.iTag10, item.iApproved);
                    if (item.iApproved == 0)
                    {
                        iapprove = 0;
                    }
                }
                // The header row is added only after the loop because its iApproved value needs
                // iapprove. By position it holds: iAccount from the request, iSuspended 0,
                // iCreatedOn 0, iCreatedBy user, iModifiedOn 0, iModifiedBy user, iApprovedOn 0
                // and iApprovedBy 0.
                dt_t_Trans_Type.Rows.Add(obj.iTransId, obj.iDocNo, obj.iDocType, obj.iDate, obj.iAccount, iapprove, 0, 0, obj.iUser, 0, obj.iUser, 0, 0);

                // Quantity and rate per line, kept in their own table type keyed by iTransDtId and
                // iTransId. Here float means System.Single.
                DataTable dt_t_TransInv_Type = new DataTable();
                dt_t_TransInv_Type.Columns.Add("iTransDtId", typeof(int));
                dt_t_TransInv_Type.Columns.Add("iTransId", typeof(int));
                dt_t_TransInv_Type.Columns.Add("fQty", typeof(float));
                dt_t_TransInv_Type.Columns.Add("fRate", typeof(float));

                foreach (TransBody item in obj.TransBody)
                {
                    dt_t_TransInv_Type.Rows.Add(item.iTransDtId, obj.iTransId, item.fQty, item.fRate);
                }

                // Extended line fields. The sAssetName column is filled from each line's sName
                // property.
                DataTable dt_te_TransDetails_Type = new DataTable();
                dt_te_TransDetails_Type.Columns.Add("iTransDtId", typeof(int));
                dt_te_TransDetails_Type.Columns.Add("iTransId", typeof(int));
                dt_te_TransDetails_Type.Columns.Add("iAssetType", typeof(int));
                dt_te_TransDetails_Type.Columns.Add("sRemarks", typeof(string));
                dt_te_TransDetails_Type.Columns.Add("sPoNo", typeof(string));
                dt_te_TransDetails_Type.Columns.Add("sAssetName", typeof(string));
                dt_te_TransDetails_Type.Columns.Add("sTaxCode", typeof(string));
                dt_te_TransDetails_Type.Columns.Add("fVat", typeof(float));
                dt_te_TransDetails_Type.Columns.Add("iLinkId", typeof(int));

                foreach (TransBody item in obj.TransBody)
                {
                    dt_te_TransDetails_Type.Rows.Add(item.iTransDtId, obj.iTransId, item.iAssetType, item.sRemarks, item.sPoNo, item.sName, item.sTaxCode, item.fVat, item.iLinkId);
                }

                // Set by the insert or update branch below and read only on the success path.
                string strMessage="";

                // Five structured parameters, one per DataTable. Each TypeName must name an
                // existing SQL table type whose columns line up with that table's columns.
                SqlParameter[] sqlParameters =
                {
                    new SqlParameter()
                    {
                        SqlDbType = SqlDbType.Structured,
                        Direction = ParameterDirection.Input,
                        ParameterName = "@t_t_Trans_Type",
                        TypeName = "[dbo].[t_t_Trans_Type]",
                        Value = dt_t_Trans_Type
                    },
                    new SqlParameter()
                    {
                        SqlDbType = SqlDbType.Structured,
                        Direction = ParameterDirection.Input,
                        ParameterName = "@t_te_Trans_Type",
                        TypeName = "[dbo].[t_te_Trans_Type]",
                        Value = dt_te_Trans_Type
                    },
                    new SqlParameter()
                    {
                        SqlDbType = SqlDbType.Structured,
                        Direction = ParameterDirection.Input,
                        ParameterName = "@t_t_TransDetails_Type",
                        TypeName = "[dbo].[t_t_TransDetails_Type]",
                        Value = dt_t_TransDetails_Type
                    },
                    new SqlParameter()
                    {
                        SqlDbType = SqlDbType.Structured,
                        Direction = ParameterDirection.Input,
                        ParameterName = "@t_t_TransInv_Type",
                        TypeName = "[dbo].[t_t_TransInv_Type]",
                        Value = dt_t_TransInv_Type
                    },
                    new SqlParameter()
                    {
                        SqlDbType = SqlDbType.Structured,
                        Direction = ParameterDirection.Input,
                        ParameterName = "@t_te_TransDetails_Type",
                        TypeName = "[dbo].[t_te_TransDetails_Type]",
                        Value = dt_te_TransDetails_Type
                    }
                };
                // Chooses by iTransId: a non-zero value updates that transaction and zero inserts
                // a new one. Both procedures receive the same five tables.
                DataSet dataSet = new DataSet();
                if (obj.iTransId != 0)
                {
                    dataSet = cdb.GetDataSet("xsp_t_UpdateGR", CommandType.StoredProcedure, sqlParameters);
                    strMessage = "Updated successfully";

                }
                else
                {
                    dataSet = cdb.GetDataSet("xsp_t_AddGR", CommandType.StoredProcedure, sqlParameters);
                    strMessage = "Inserted successfully";

                }
                // Success depends only on the first result table having a row, and its first cell,
                // as text, becomes the client's result. If the DataSet comes back with no tables,
                // Tables[0] throws and the catch answers 500.
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = strMessage;
                    response.ResultData = dataSet.Tables[0].Rows[0][0].ToString();
                    return responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    // The procedure ran but returned no rows, which is reported as 400 with
                    // ResultData "-1".
                    response.Status = "Failure";
                    response.MessageDescription = "Error";
                    response.ResultData = "-1";
                    return responseMsg = Request.CreateResponse(HttpStatusCode.BadRequest, response);
                }
            }
            catch (Exception ex)
            {
                // Any exception lands here: a null body, a value conversion failing while rows are
                // added, or a SQL error. The client gets 500 with the exception message, and
                // CreateLog receives the class name, the method name and the full exception text.
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/GetTransSummary")]
        public IHttpActionResult GetTransSummary(int iUserId, int iType)
        {
            try
            {
                String _sqlCommand="";
                List<SqlParameter> sqlParameters = new List<SqlParameter>();

                if (iType == 6)
                {
                    _sqlCommand = "xsp_t_Get_Depreciation_Summary";
                }
                else if(iType == 7)
                {
                    _sqlCommand = "xsp_t_Get_DisposalSummary";
                }
                else
                {
                    // Only the general summary procedure takes a parameter; for types 6 and 7 the
                    // list stays empty.
                    sqlParameters.Add(new SqlParameter("@iType", iType));
                    _sqlCommand = "xsp_t_Get_TransSummary";
                }
                DataTable dataTable = new DataTable();
                dataTable = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, sqlParameters);
                // Drops the first character of every column name except "status". For example,
                // "sDocNo" becomes "DocNo" and "iTransId" becomes "TransId". ToList is needed
                // because ForEach is a List<T> method.
                dataTable.Columns.Cast<DataColumn>().Where(column => column.ColumnName != "status").ToList().ForEach(column =>
                {
                    column.ColumnName = column.ColumnName.Substring(1);
                });
                // For iType 2 to 5, four columns are removed by their renamed names.
                // Columns.Remove throws ArgumentException when a name is absent, which turns the
                // call into a 500, so these names depend on the columns the summary procedure
                // returns.
                if (iType == 2 || iType == 3 || iType == 4 || iType == 5)
                {
                    dataTable.Columns.Remove("ApprovedBy");
                    dataTable.Columns.Remove("status");
                    dataTable.Columns.Remove("supplier");
                    dataTable.Columns.Remove("ApprovedOn");
                }
                return Ok(dataTable);
            }
            catch (Exception ex)
            {
                // Same error envelope as the other actions, wrapped with ResponseMessage because
                // this action returns IHttpActionResult.
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return ResponseMessage(responseMsg);
            }
        }
        /// <summary>
        /// Returns one transaction as a header plus a body. iDoctype picks a pair of procedures,
        /// and the names read: 1 receipt, 2 to 4 issue, 5 transfer, 6 depreciation, 7 disposal.
        /// Both procedures of the pair get the same id. iDoctype defaults to 1 when the query
        /// string omits it.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/GetTransDetails")]
        public HttpResponseMessage GetTransDetails(int iId, int iDoctype = 1)
        {
            try
            {
                String _sqlCommand="";
                String _sqlCommandDetails = "";
                // Two parameter lists with equal contents, one for each procedure call, so that
                // each call gets its own SqlParameter instances.
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                List<SqlParameter> sqlParametersDetails = new List<SqlParameter>();


                if (iDoctype == 1)
                {
                    sqlParameters.Add(new SqlParameter("@tid", iId));
                    sqlParametersDetails.Add(new SqlParameter("@tid", iId));

                    _sqlCommand = "xsp_t_Get_Reciept";
                    _sqlCommandDetails = "xsp_t_GettransBody";
                }
                else if (iDoctype == 2 || iDoctype == 3 || iDoctype == 4)
                {
                    sqlParameters.Add(new SqlParameter("@tid", iId));

                    sqlParametersDetails.Add(new SqlParameter("@tid", iId));

                    _sqlCommand = "xsp_t_Get_IssueHeader";
                    _sqlCommandDetails = "xsp_t_Gettrans_IssueBody";

                }
                else if (iDoctype == 5)
                {
                    sqlParameters.Add(new SqlParameter("@tid", iId));

                    sqlParametersDetails.Add(new SqlParameter("@tid", iId));

                    _sqlCommand = "xsp_t_Get_TransferHeader";
                    _sqlCommandDetails = "xsp_t_Gettrans_TransferBody";

                }
                else if (iDoctype == 6)
                {


                    sqlParameters.Add(new SqlParameter("@tid", iId));
                    sqlParametersDetails.Add(new SqlParameter("@tid", iId));

                    _sqlCommand = "xsp_t_WebGet_Depreciation_Header";
                    _sqlCommandDetails = "xsp_t_Get_Depreciation_Body";
                }
                else if (iDoctype == 7)
                {
                    // The disposal procedures take the id as @iTransId; every other type names it
                    // @tid.
                    sqlParameters.Add(new SqlParameter("@iTransId", iId));
                    sqlParametersDetails.Add(new SqlParameter("@iTransId", iId));

                    _sqlCommand = "xsp_t_GetTransDisposal";
                    _sqlCommandDetails = "xsp_t_GetTransDisposalBody";
                }

                

                // Header and body come from two independent calls, and the body is fetched even
                // when the header comes back empty.
                DataTable dtt = new DataTable();
                dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, sqlParameters);
                DataTable dttBody = new DataTable();
                dttBody = cdb.GetDataTable(_sqlCommandDetails, CommandType.StoredProcedure, sqlParametersDetails);
                // Body date columns are renamed only when present, so doc types whose body lacks
                // them pass through unchanged. For example, dFdate becomes FromDate and dTdate
                // becomes ToDate.
                if (dttBody.Columns.Contains("dFdate"))
                {
                    dttBody.Columns["dFdate"].ColumnName = "FromDate";

                }
                if (dttBody.Columns.Contains("dTdate"))
                {
                    dttBody.Columns["dTdate"].ColumnName = "ToDate";

                }
                // The tables are added first and then named Header and Body. Json.NET writes a
                // DataSet as an object with one array per table name, for example
                // {"Header":[...],"Body":[...]}.
                DataSet ds = new DataSet();
                ds.Tables.Add(dtt);
                ds.Tables.Add(dttBody);
                dtt.TableName = "Header";
                dttBody.TableName = "Body";
                // Success is judged by the header alone. An empty header yields Status Failure
                // with only the empty header serialized as "[]", and the reply is still 200.
                if (dtt.Rows.Count > 0)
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
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Deletes a transaction through xsp_t_t_WebDeleteTrans and is exposed as HTTP GET, so
        /// every value travels in the query string. The id arrives as a string and is sent as
        /// VarChar, while user and doc type go as Int.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/DeleteTrans")]
        public HttpResponseMessage DeleteTrans(String iTransId, int iUserId, int iDoctype)
        {
            try
            {
                SqlParameter[] _SQLParameter = new SqlParameter[3];

                _SQLParameter[0] = new SqlParameter { SqlDbType = SqlDbType.VarChar, Direction = ParameterDirection.Input, ParameterName = "@trId", Value = iTransId };
                _SQLParameter[1] = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, ParameterName = "@uId", Value = iUserId };
                _SQLParameter[2] = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, ParameterName = "@iDoctype", Value = iDoctype };

                int count = cdb.ExecuteNonQuery("xsp_t_t_WebDeleteTrans", CommandType.StoredProcedure, _SQLParameter);

                // A positive count means success, with 200 and the count as ResultData. Zero or a
                // negative count is answered with 417 Expectation Failed and the same count.
                if (count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "Deleted";
                    response.ResultData = count.ToString();
                    return responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "Can't Delete";
                    response.ResultData = count.ToString();
                    return responseMsg = Request.CreateResponse(HttpStatusCode.ExpectationFailed, response);
                }
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                // In this action the error path also sets ResultData to "-1", so the client sees
                // that value on a 500.
                response.ResultData = "-1";
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/GetPendingPO_search")]
        public HttpResponseMessage GetPendingPO_search(int sId, int cId, int pId)
        {
            try
            {
                String _sqlCommand = "xsp_t_GetTransPendingPO_search";

                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@sId", sId));
                sqlParameters.Add(new SqlParameter("@cId", cId));
                sqlParameters.Add(new SqlParameter("@pId", pId));
                dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, sqlParameters);
                // Both outcomes return 200 with the table serialized as a JSON array. Only Status
                // and MessageDescription tell an empty result apart.
                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/Get_Top_TransDocNo")]
        public HttpResponseMessage Get_Top_TransDocNo(int iDocType)
        {
            try
            {
                String _sqlCommand = "xsp_t_Get_Top_TransDocNo";

                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@type", iDocType));
                if(iDocType==6)
                {
                    _sqlCommand = "xsp_t_Get_Top_DepreciationsDocNo";
                    dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, null);
                }
                else if(iDocType==7)
                {
                    _sqlCommand = "xsp_t_Get_Top_Disposal_DocNo";
                    dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, null);
                }
                else
                {
                    dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, sqlParameters);
                }
                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    // The cell is turned into text and then serialized again, so ResultData holds
                    // a JSON string literal. A cell value of 15 becomes the four characters "15"
                    // including the quotes, which the client has to decode twice.
                    response.ResultData = JsonConvert.SerializeObject(dtt.Rows[0][0].ToString());
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    // Here an empty result is answered with 400, while most other lookups in this
                    // controller answer 200 with Status Failure.
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.BadRequest, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/Get_PrevNext_TransDocNo")]
        public HttpResponseMessage Get_PrevNext_TransDocNo(int iDocType, int iDocNo, int itype)
        {
            try
            {
                String _sqlCommand = "";

                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();

                if (iDocType == 6)
                {
                    sqlParameters.Add(new SqlParameter("@tId", iDocNo));
                    if (itype == 1)
                    {
                        _sqlCommand = "xsp_t_Get_Prev_DoNo_Depreciation";
                    }
                    else if (itype == 2)
                    {
                        _sqlCommand = "xsp_t_Get_Next_DoNo_Depreciation";
                    }
                }
                else if (iDocType == 7)
                {
                    sqlParameters.Add(new SqlParameter("@tId", iDocNo));
                    if (itype == 1)
                    {
                        _sqlCommand = "xsp_t_WebGet_Prev_Disposal";
                    }
                    else if (itype == 2)
                    {
                        _sqlCommand = "xsp_t_WebGet_Next_Disposal";
                    }
                }
                else
                {
                    sqlParameters.Add(new SqlParameter("@dId", iDocNo));
                    sqlParameters.Add(new SqlParameter("@iType", iDocType));

                    if (itype == 1)
                    {
                        _sqlCommand = "xsp_t_Get_Prev_DoNo_PoEdit";
                    }
                    else if (itype == 2)
                    {
                        _sqlCommand = "xsp_t_Get_Next_DoNo_PoEdit";
                    }
                }
                // The same call serves all branches; only the procedure name and the parameter
                // names differ.
                dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, sqlParameters);
                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtt.Rows[0][0].ToString());
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:  VanSales \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Looks up the quantity still pending for a purchase order, by PO number, supplier name,
        /// company and link id.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/PendingQtyChk")]
        public HttpResponseMessage PendingQtyChk(String pono,String SupplierName,int iCompany,int iLinkId)
        {
            try
            {
                String _sqlCommand = "xsp_t_pendingQtyChk_new";

                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@poNo", pono));
                sqlParameters.Add(new SqlParameter("@cName", SupplierName));
                sqlParameters.Add(new SqlParameter("@cId", iCompany));
                sqlParameters.Add(new SqlParameter("@iLinkId", iLinkId));

                dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, sqlParameters);
                // A row means quantity is available, and its first cell comes back double-encoded.
                // No row is not treated as an error: Status stays Success, MessageDescription
                // reads "No Pending Qty" and ResultData is the plain string "0".
                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "Available";
                    response.ResultData = JsonConvert.SerializeObject(dtt.Rows[0][0].ToString());
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Success";
                    response.MessageDescription = "No Pending Qty";
                    response.ResultData = "0";
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/SuspendTrans")]
        public HttpResponseMessage SuspendTrans(String iTransId, int iUserId, int iDoctype)
        {
            try
            {
                SqlParameter[] _SQLParameter = new SqlParameter[3];

                _SQLParameter[0] = new SqlParameter { SqlDbType = SqlDbType.VarChar, Direction = ParameterDirection.Input, ParameterName = "@trId", Value = iTransId };
                _SQLParameter[1] = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, ParameterName = "@uId", Value = iUserId };
                _SQLParameter[2] = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, ParameterName = "@iDocType", Value = iDoctype };

                int count = cdb.ExecuteNonQuery("xsp_t_t_WebSuspendtrans", CommandType.StoredProcedure, _SQLParameter);

                if (count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "Suspended";
                    response.ResultData = count.ToString();
                    return responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "Can't Suspend";
                    response.ResultData = count.ToString();
                    return responseMsg = Request.CreateResponse(HttpStatusCode.ExpectationFailed, response);
                }
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                response.ResultData = "-1";
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/GetDocNoSearch")]
        public HttpResponseMessage GetDocNoSearch(int docno, int iDocType)
        {
            try
            {

                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();

                if (iDocType == 6)
                {
                    sqlParameters.Add(new SqlParameter("@dno", docno));
                    dtt = cdb.GetDataTable("xsp_t_get_Depreciation_TransId", CommandType.StoredProcedure, sqlParameters);
                }
                else if(iDocType == 7)
                {
                    sqlParameters.Add(new SqlParameter("@iDocNo", docno));
                    dtt = cdb.GetDataTable("xsp_t_getDisposalTransId", CommandType.StoredProcedure, sqlParameters);
                }
                else
                {
                    sqlParameters.Add(new SqlParameter("@dno", docno));
                    sqlParameters.Add(new SqlParameter("@itype", iDocType));
                    dtt = cdb.GetDataTable("xsp_t_get_TransId", CommandType.StoredProcedure, sqlParameters);
                }

                

                // A hit returns the first cell double-encoded. A miss is 200 with Status Failure
                // and "Not Available".
                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtt.Rows[0][0].ToString());
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "Not Available";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Same header and body pairing as GetTransDetails with iDoctype 2 to 4, fixed to the issue
        /// procedures and without the date-column renaming.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/GetTransIssueDetails")]
        public HttpResponseMessage GetTransIssueDetails(int iId)
        {
            try
            {
                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@tid", iId));
                dtt = cdb.GetDataTable("xsp_t_Get_IssueHeader", CommandType.StoredProcedure, sqlParameters);
                DataTable dttBody = new DataTable();
                List<SqlParameter> sqlParametersDetails = new List<SqlParameter>();
                sqlParametersDetails.Add(new SqlParameter("@tid", iId));

                dttBody = cdb.GetDataTable("xsp_t_Gettrans_IssueBody", CommandType.StoredProcedure, sqlParametersDetails);

                DataSet ds = new DataSet();
                ds.Tables.Add(dtt);
                ds.Tables.Add(dttBody);
                dtt.TableName = "Header";
                dttBody.TableName = "Body";
                if (dtt.Rows.Count > 0)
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
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/CheckAssetDepreciation")]
        public HttpResponseMessage CheckAssetDepreciation(int iAsset, int iTransId, int iDoctype, int iCompany, int iProject, int iWarehouse)
        {
            try
            {
                String _sqlCommand = "xsp_t_chkgetAssetDepreciation_React";

                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@iAsset", iAsset));
                sqlParameters.Add(new SqlParameter("@iTransId", iTransId));
                sqlParameters.Add(new SqlParameter("@doctype", iDoctype));
                sqlParameters.Add(new SqlParameter("@iCompany", iCompany));
                sqlParameters.Add(new SqlParameter("@iProject", iProject));
                sqlParameters.Add(new SqlParameter("@iWarehouse", iWarehouse));
                dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, sqlParameters);
                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Saves an issue or a transfer. Insert or update follows iTransId as in PostTrans. Types 2
        /// and 5 must first pass one or more check procedures, and each check passes only when its
        /// first result table is empty. All other types save without checks.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpPost]
        [Route("Assets/PostTransIssue")]
        public HttpResponseMessage PostTransIssue(TransIssueViewModel obj)
        {

            try
            {
                // Suffix appended to the save procedure names. Type 5 gives xsp_t_AddTransfer and
                // xsp_t_UpdateTransfer; any other type gives xsp_t_AddIssue and xsp_t_UpdateIssue.
                String sIssue = "";
                if (obj.iDocType == 5)
                {
                    sIssue = "Transfer";
                }
                else
                {
                    sIssue = "Issue";
                }

                DataTable dt_t_Trans_Type = new DataTable();
                dt_t_Trans_Type.Columns.Add("iTransId", typeof(int));
                dt_t_Trans_Type.Columns.Add("iDocNo", typeof(int));
                dt_t_Trans_Type.Columns.Add("iDocType", typeof(int));
                dt_t_Trans_Type.Columns.Add("iDate", typeof(string));
                dt_t_Trans_Type.Columns.Add("iAccount", typeof(int));
                dt_t_Trans_Type.Columns.Add("iApproved", typeof(int));
                dt_t_Trans_Type.Columns.Add("iSuspended", typeof(int));
                dt_t_Trans_Type.Columns.Add("iCreatedOn", typeof(int));
                dt_t_Trans_Type.Columns.Add("iCreatedBy", typeof(int));
                dt_t_Trans_Type.Columns.Add("iModifiedOn", typeof(int));
                dt_t_Trans_Type.Columns.Add("iModifiedBy", typeof(int));
                dt_t_Trans_Type.Columns.Add("iApprovedOn", typeof(int));
                dt_t_Trans_Type.Columns.Add("iApprovedBy", typeof(int));

                // Header with iAccount and iApproved fixed at 0, where PostTrans takes the account
                // from the request and derives approval from the lines. The audit fields follow
                // the same positional layout as in PostTrans.
                dt_t_Trans_Type.Rows.Add(obj.iTransId, obj.iDocNo, obj.iDocType, obj.iDate, 0, 0, 0, 0, obj.iUser, 0, obj.iUser, 0, 0);

                DataTable dt_te_Trans_Type = new DataTable();
                dt_te_Trans_Type.Columns.Add("iTransId", typeof(int));
                dt_te_Trans_Type.Columns.Add("sNarration", typeof(string));
                dt_te_Trans_Type.Rows.Add(obj.iTransId, obj.sNarration);

                DataTable dt_t_TransDetails_Type = new DataTable();
                dt_t_TransDetails_Type.Columns.Add("iTransDtId", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTransId", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iFixedAsset", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag1", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag2", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag3", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag4", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag5", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag6", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag7", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag8", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag9", typeof(int));
                dt_t_TransDetails_Type.Columns.Add("iTag10", typeof(int));
                // iApproved is typed byte here, while PostTrans uses int, and every line is sent
                // with 0.
                dt_t_TransDetails_Type.Columns.Add("iApproved", typeof(byte));

                foreach (var item in obj.TransBody)
                {
                    dt_t_TransDetails_Type.Rows.Add(item.iTransDtId, obj.iTransId, item.iFixedAsset, item.iTag1, item.iTag2, item.iTag3, item.iTag4, item.iTag5, item.iTag6, item.iTag7, item.iTag8, item.iTag9, item.iTag10, 0);
                }


                DataTable dt_t_TransInv_Type = new DataTable();
                dt_t_TransInv_Type.Columns.Add("iTransDtId", typeof(int));
                dt_t_TransInv_Type.Columns.Add("iTransId", typeof(int));
                dt_t_TransInv_Type.Columns.Add("fQty", typeof(float));
                dt_t_TransInv_Type.Columns.Add("fRate", typeof(float));

                foreach (TransIssueBody item in obj.TransBody)
                {
                    // Only the quantity is taken from each line; the rate is always 0 for issues
                    // and transfers.
                    dt_t_TransInv_Type.Rows.Add(item.iTransDtId, obj.iTransId, item.fQty, 0);
                }

                // Extended line data for issues: remarks and the return date as text. It is sent
                // under the parameter name @t_te_TransDetails_Type but with the table type
                // t_te_TransDetails1_Type.
                DataTable dt_te_TransDetails1_Type = new DataTable();
                dt_te_TransDetails1_Type.Columns.Add("iTransDtId", typeof(int));
                dt_te_TransDetails1_Type.Columns.Add("iTransId", typeof(int));
                dt_te_TransDetails1_Type.Columns.Add("sRemarks", typeof(string));
                dt_te_TransDetails1_Type.Columns.Add("iReturnDate", typeof(string));

                foreach (TransIssueBody item in obj.TransBody)
                {
                    dt_te_TransDetails1_Type.Rows.Add(item.iTransDtId, obj.iTransId, item.sRemarks, item.iReturnDate);
                }

                // Parameters for the quantity check: line and quantity tables plus the transaction
                // id and doc type.
                SqlParameter[] sqlParameters =
               {
                    
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransDetails_Type",
                    TypeName = "[dbo].[t_t_TransDetails_Type]",
                    Value = dt_t_TransDetails_Type
                },
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransInv_Type",
                    TypeName = "[dbo].[t_t_TransInv_Type]",
                    Value = dt_t_TransInv_Type
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iTransId",
                    Value = obj.iTransId
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iDocType",
                    Value = obj.iDocType
                }
                ,
            };
                // Parameters for the save procedure itself, all five tables.
                SqlParameter[] sqlParametersSave =
            {
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_Trans_Type",
                    TypeName = "[dbo].[t_t_Trans_Type]",
                    Value = dt_t_Trans_Type
                },
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_te_Trans_Type",
                    TypeName = "[dbo].[t_te_Trans_Type]",
                    Value = dt_te_Trans_Type
                },
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransDetails_Type",
                    TypeName = "[dbo].[t_t_TransDetails_Type]",
                    Value = dt_t_TransDetails_Type
                },
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransInv_Type",
                    TypeName = "[dbo].[t_t_TransInv_Type]",
                    Value = dt_t_TransInv_Type
                },
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_te_TransDetails_Type",
                    TypeName = "[dbo].[t_te_TransDetails1_Type]",
                    Value = dt_te_TransDetails1_Type
                }
            };
                // Lines only, for xsp_t_Depreciation_Posting_Save_Check. Every array builds its
                // own SqlParameter objects, while the DataTables behind them are shared.
                SqlParameter[] sqlParametersDeprChk =
            {
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransDetails_Type",
                    TypeName = "[dbo].[t_t_TransDetails_Type]",
                    Value = dt_t_TransDetails_Type
                },
            };
                // Lines plus transaction id, for xsp_t_Transaction_Save_Check.
                SqlParameter[] sqlParametersTransChk =
                {
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransDetails_Type",
                    TypeName = "[dbo].[t_t_TransDetails_Type]",
                    Value = dt_t_TransDetails_Type
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iTransId",
                    Value = obj.iTransId
                }

            };
                DataSet ds = new DataSet();

                // Check chain for types 2 and 5. First the quantity check must return no rows. For
                // edits only, the transaction check and then the depreciation-posting check must
                // also return no rows before the update runs. Example: editing a type-2 issue
                // whose transaction check returns a row stops with 400 and "Voucher have another
                // transaction!!".
                if (obj.iDocType == 2 || obj.iDocType == 5)
                {
                    ds = cdb.GetDataSet("xsp_t_chk_Save_Quantity_React", CommandType.StoredProcedure, sqlParameters);
                    // Message for the failure that follows each check; it is reassigned before
                    // each later check runs.
                    string strMessage = "Quantity not available";

                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        if (obj.iTransId != 0)
                        {
                            ds = cdb.GetDataSet("xsp_t_Transaction_Save_Check", CommandType.StoredProcedure, sqlParametersTransChk);
                            strMessage = "Voucher have another transaction!!";
                            if (ds.Tables[0].Rows.Count == 0)
                            {
                                ds = cdb.GetDataSet("xsp_t_Depreciation_Posting_Save_Check", CommandType.StoredProcedure, sqlParametersDeprChk);
                                strMessage = "Voucher have another transaction!!";
                                if (ds.Tables[0].Rows.Count == 0)
                                {
                                    // ds is reused, so the row test below reads the save
                                    // procedure's result rather than the checks' results.
                                    ds = cdb.GetDataSet("xsp_t_Update" + sIssue, CommandType.StoredProcedure, sqlParametersSave);
                                    if (ds.Tables[0].Rows.Count > 0)
                                    {
                                        strMessage = "Updated Successfully";
                                        response.Status = "Success";
                                        response.MessageDescription = strMessage;
                                        response.ResultData = ds.Tables[0].Rows[0][0].ToString();
                                        return responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                                    }
                                    else
                                    {
                                        response.Status = "Failure";
                                        response.MessageDescription = strMessage;
                                        response.ResultData = "-1";
                                        return responseMsg = Request.CreateResponse(HttpStatusCode.BadRequest, response);
                                    }
                                }
                                else
                                {
                                    response.Status = "Failure";
                                    response.MessageDescription = strMessage;
                                    response.ResultData = "-1";
                                    return responseMsg = Request.CreateResponse(HttpStatusCode.BadRequest, response);
                                }
                            }
                            else
                            {
                                response.Status = "Failure";
                                response.MessageDescription = strMessage;
                                response.ResultData = "-1";
                                return responseMsg = Request.CreateResponse(HttpStatusCode.BadRequest, response);
                            }
                        }
                        else
                        {
                            // A new transaction skips the transaction and depreciation checks. If
                            // the add returns no rows, control falls through to the generic
                            // failure at the end.
                            ds = cdb.GetDataSet("xsp_t_Add" + sIssue, CommandType.StoredProcedure, sqlParametersSave);
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                strMessage = "Inserted Successfully";
                                response.Status = "Success";
                                response.MessageDescription = strMessage;
                                response.ResultData = ds.Tables[0].Rows[0][0].ToString();
                                return responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                            }
                        }

                    }
                    else
                    {
                        // The quantity check returned rows, so the reply is 400 with "Quantity not
                        // available". ResultData is not assigned on this path.
                        response.Status = "Failure";
                        response.MessageDescription = strMessage;
                        return responseMsg = Request.CreateResponse(HttpStatusCode.BadRequest, response);
                    }
                }
                else
                {
                    // Types other than 2 and 5 save straight away, with no checks.
                    if (obj.iTransId != 0)
                    {
                        ds = cdb.GetDataSet("xsp_t_Update" + sIssue, CommandType.StoredProcedure, sqlParametersSave);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            string strMessage = "Updated Successfully";
                            response.Status = "Success";
                            response.MessageDescription = strMessage;
                            response.ResultData = ds.Tables[0].Rows[0][0].ToString();
                            return responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                        }

                    }
                    else
                    {
                        ds = cdb.GetDataSet("xsp_t_Add" + sIssue, CommandType.StoredProcedure, sqlParametersSave);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            string strMessage = "Inserted Successfully";
                            response.Status = "Success";
                            response.MessageDescription = strMessage;
                            response.ResultData = ds.Tables[0].Rows[0][0].ToString();
                            return responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                        }
                    }
                }
                // Reached only when an add, or an unchecked update, ran but returned no rows.
                response.Status = "Failure";
                response.MessageDescription = "Error";
                response.ResultData = "-1";
                responseMsg = Request.CreateResponse(HttpStatusCode.BadRequest, response);
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/GetAssetDetails")]
        public HttpResponseMessage GetAssetDetails(int iFixedasset)
        {
            try
            {
                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@iFixedId", iFixedasset));
                dtt = cdb.GetDataTable("xsp_t_GetAssetDetails", CommandType.StoredProcedure, sqlParameters);

                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        
         /// <summary>
         /// Runs xsp_t_UpdateAssetId_GR with doc type, asset, line, transaction and quantity as
         /// typed parameters, and is exposed as HTTP GET. A positive affected count means success;
         /// anything else is answered with 417.
         /// </summary>
         [SwaggerOperation(Tags = new[] { "Transaction" })]
        [HttpGet]
        [Route("Assets/UpdateAssetGR")]
        public HttpResponseMessage UpdateAssetGR(int iDoctype, int iFixedAsset, int iTransId, int iTransDtId,float fQty)
        {
            try
            {
                SqlParameter[] _SQLParameter = new SqlParameter[5];

                _SQLParameter[0] = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, ParameterName = "@iDocType", Value = iDoctype };
                _SQLParameter[1] = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, ParameterName = "@iFixedAsset", Value = iFixedAsset };
                _SQLParameter[2] = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, ParameterName = "@iTransDtId", Value = iTransDtId };
                _SQLParameter[3] = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, ParameterName = "@iTransId", Value = iTransId };
                // The C# float, which is single precision, goes in as SqlDbType.Float, SQL's
                // double-precision type. The widening keeps the value but not digits already lost:
                // 0.1 arrives as about 0.100000001.
                _SQLParameter[4] = new SqlParameter { SqlDbType = SqlDbType.Float, Direction = ParameterDirection.Input, ParameterName = "@fQty", Value = fQty };


                int count = cdb.ExecuteNonQuery("xsp_t_UpdateAssetId_GR", CommandType.StoredProcedure, _SQLParameter);

                if (count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "Updated";
                    response.ResultData = count.ToString();
                    return responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "Error";
                    response.ResultData = count.ToString();
                    return responseMsg = Request.CreateResponse(HttpStatusCode.ExpectationFailed, response);
                }
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                response.ResultData = "-1";
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
    #region Depreciation
        /// <summary>
        /// Returns the rows xsp_t_Depreciation computes for an asset type, month and year.
        /// PostDepreciation calls the same procedure with the same three values to build what it
        /// saves.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Depreciation" })]
        [HttpGet]
        [Route("Assets/LoadDepreciation")]
        public HttpResponseMessage LoadDepreciation(int iAssetType,int iMonth,int iYear)
        {
            try
            {
                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@iAssetType", iAssetType));
                sqlParameters.Add(new SqlParameter("@iMonth", iMonth));
                sqlParameters.Add(new SqlParameter("@iYear", iYear));
                dtt = cdb.GetDataTable("xsp_t_Depreciation", CommandType.StoredProcedure, sqlParameters);

                if (dtt.Rows.Count > 0)
                {
                    // The renames run only when rows exist. The column indexer returns null for a
                    // missing name, so a result without dFdate, dTdate or value throws here and
                    // becomes a 500.
                    dtt.Columns["dFdate"].ColumnName = "FromDate";
                    dtt.Columns["dTdate"].ColumnName = "ToDate";
                    dtt.Columns["value"].ColumnName = "Value";
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Depreciation" })]
        [HttpPost]
        [Route("Assets/PostDepreciation")]
        public HttpResponseMessage PostDepreciation(DepreciationModel dobj)
        {
            try
            {
                // Logs the request first, as PostTrans does.
                l.CreateLog(JsonConvert.SerializeObject(dobj));
                // Column order must match [dbo].[t_t_TransDetails_Depreciation_Type]. The two tag
                // columns receive company and project.
                DataTable dt_t_TransDetails_Depreciation_Type = new DataTable();
                dt_t_TransDetails_Depreciation_Type.Columns.Add("iFixedAsset", typeof(int));
                dt_t_TransDetails_Depreciation_Type.Columns.Add("iTag1", typeof(int));
                dt_t_TransDetails_Depreciation_Type.Columns.Add("iTag2", typeof(int));
                dt_t_TransDetails_Depreciation_Type.Columns.Add("iSINo", typeof(int));
                dt_t_TransDetails_Depreciation_Type.Columns.Add("fAmt", typeof(float));
                dt_t_TransDetails_Depreciation_Type.Columns.Add("iFdate", typeof(string));
                dt_t_TransDetails_Depreciation_Type.Columns.Add("iTdate", typeof(string));
                // Serial number for each line, starting at 1.
                int slNo = 1;
                DataTable dt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@iAssetType", dobj.iAssetType));
                sqlParameters.Add(new SqlParameter("@iMonth", dobj.iMonth));
                sqlParameters.Add(new SqlParameter("@iYear", dobj.iYear));

                dt = cdb.GetDataTable("xsp_t_Depreciation", CommandType.StoredProcedure, sqlParameters);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Maps the procedure's columns: iAsset to iFixedAsset, iCompany to iTag1,
                    // iProject to iTag2, slNo to iSINo, value to fAmt, and dFdate and dTdate to
                    // the date columns. Example: three result rows get iSINo 1, 2 and 3. A missing
                    // column name throws ArgumentException and ends in the 500 path.
                    dt_t_TransDetails_Depreciation_Type.Rows.Add(dt.Rows[i]["iAsset"], dt.Rows[i]["iCompany"], dt.Rows[i]["iProject"], slNo, dt.Rows[i]["value"], dt.Rows[i]["dFdate"], dt.Rows[i]["dTdate"]);
                    slNo++;
                }

                // A SqlParameter whose Value is null is treated as not supplied, so a missing
                // narration is replaced with an empty string before it is used below.
                if(dobj.sNarration==null)
                {
                    dobj.sNarration = "";
                }
                // Insert parameters: the line table plus month, year, creator, date text, asset
                // type and narration.
                SqlParameter[] sqlParametersAdd =
            {
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransDetails_Depreciation_Type",
                    TypeName = "[dbo].[t_t_TransDetails_Depreciation_Type]",
                    Value = dt_t_TransDetails_Depreciation_Type
                },
                
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iMonth",
                    Value = dobj.iMonth
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iYear",
                    Value = dobj.iYear
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iCreatedBy",
                    Value = dobj.iUser
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.VarChar,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iDate",
                    Value = dobj.iDate
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iAssetType",
                    Value = dobj.iAssetType
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.VarChar,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@sNarration",
                    Value = dobj.sNarration
                }
            };
                // Update parameters: the same set, with @iTransId added and @iModifiedBy in place
                // of @iCreatedBy.
                SqlParameter[] sqlParametersUpdate =
            {
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransDetails_Depreciation_Type",
                    TypeName = "[dbo].[t_t_TransDetails_Depreciation_Type]",
                    Value = dt_t_TransDetails_Depreciation_Type
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iTransId",
                    Value = dobj.iTransId
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iMonth",
                    Value = dobj.iMonth
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iYear",
                    Value = dobj.iYear
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iModifiedBy",
                    Value = dobj.iUser
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.VarChar,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iDate",
                    Value = dobj.iDate
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iAssetType",
                    Value = dobj.iAssetType
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.VarChar,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@sNarration",
                    Value = dobj.sNarration
                }
            };
                DataSet dataSet = new DataSet();
                String strMessage = "";

                // iTransId picks both the procedure and its parameter array; the two arrays share
                // the same line table.
                if (dobj.iTransId != 0)
                {
                    dataSet = cdb.GetDataSet("xsp_t_UpdateDepreciation", CommandType.StoredProcedure, sqlParametersUpdate);
                    strMessage = "updated successfully";
                }
                else
                {
                    dataSet = cdb.GetDataSet("xsp_t_AddDepreciation", CommandType.StoredProcedure, sqlParametersAdd);
                    strMessage = "Inserted successfully";
                }
                // Same first-cell result rule as PostTrans; an empty first table gives 400 with
                // "-1".
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = strMessage;
                    response.ResultData = dataSet.Tables[0].Rows[0][0].ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "Error";
                    response.ResultData = "-1";
                    responseMsg = Request.CreateResponse(HttpStatusCode.BadRequest, response);
                    return responseMsg;
                }
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
    #endregion

    #region DisposalAsset
        
        /// <summary>
        /// Saves a disposal voucher through the single procedure xsp_t_InUpDisposalAsset, which
        /// receives both inserts and updates. Header values go as scalar parameters and the lines
        /// as one structured table.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Disposal" })]
        [HttpPost]
        [Route("Assets/PostDisposal")]
        public HttpResponseMessage PostDisposal(AssetDisposal obj)
        {
            try
            {
                l.CreateLog(JsonConvert.SerializeObject(obj));

                // Line table, with column order matching [dbo].[t_t_TransDispos_DetailsType]. The
                // iAsset column is filled from each line's iFixedAsset.
                DataTable dt_t_TransDispos_DetailsType = new DataTable();
                dt_t_TransDispos_DetailsType.Columns.Add("iEmployee", typeof(int));
                dt_t_TransDispos_DetailsType.Columns.Add("iAsset", typeof(int));
                dt_t_TransDispos_DetailsType.Columns.Add("fQty", typeof(float));
                dt_t_TransDispos_DetailsType.Columns.Add("fAssetValue", typeof(float));
                dt_t_TransDispos_DetailsType.Columns.Add("fAmt", typeof(float));
                dt_t_TransDispos_DetailsType.Columns.Add("sRemarks", typeof(string));

                
                // Null narration and null line remarks are replaced with empty strings on the
                // request object itself, before the values are copied into parameters and rows.
                if(obj.sNarration==null)
                {
                    obj.sNarration = "";
                }
                foreach (TransDisposalBody item in obj.TransBody)
                {
                    
                    if(item.sRemarks==null)
                    {
                        item.sRemarks = "";
                    }
                    dt_t_TransDispos_DetailsType.Rows.Add(item.iEmployee,item.iFixedAsset,item.fQty,item.fAssetValue,item.fAmt,item.sRemarks);
                }

                
                // Scalar parameters first, then the structured line table. Stored-procedure
                // parameters are matched by name, so the names must match the procedure but their
                // order here does not matter.
                SqlParameter[] sqlParameters =
               {
                    
                
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iTransId",
                    Value = obj.iTransId
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.VarChar,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iDate",
                    Value = obj.iDate
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iCompany",
                    Value = obj.iCompany
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iProject",
                    Value = obj.iProject
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iAllocation",
                    Value = obj.iAllocation
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.VarChar,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@sNarration",
                    Value = obj.sNarration
                },
                new SqlParameter {
                    SqlDbType = SqlDbType.Int,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@iUser",
                    Value = obj.iUser
                },
                    
                new SqlParameter()
                {
                    SqlDbType = SqlDbType.Structured,
                    Direction = ParameterDirection.Input,
                    ParameterName = "@t_t_TransDispos_DetailsType",
                    TypeName = "[dbo].[t_t_TransDispos_DetailsType]",
                    Value = dt_t_TransDispos_DetailsType
                },
               
            };
                DataSet dataSet = new DataSet();
                dataSet = cdb.GetDataSet("xsp_t_InUpDisposalAsset", CommandType.StoredProcedure, sqlParameters);

                String strMessage = "";

                // iTransId only chooses the success text; the procedure receives the same
                // parameters either way.
                if (obj.iTransId == 0)
                {
                    strMessage = "Inserted successfully";
                }
                else
                {
                    strMessage = "Updated successfully";
                }
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = strMessage;
                    response.ResultData = dataSet.Tables[0].Rows[0][0].ToString();
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }
                else
                {
                    // An empty first table is reported with Status Failure but HTTP 200, while
                    // PostTrans and PostDepreciation answer 400 in the same case.
                    response.Status = "Failure";
                    response.MessageDescription = "Error";
                    response.ResultData = "-1";
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                    return responseMsg;
                }
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        [SwaggerOperation(Tags = new[] { "Disposal" })]
        [HttpGet]
        [Route("Assets/GetDisposalAsset")]
        public HttpResponseMessage GetDisposalAsset(int iSearch, int iCompany, string searchText = null)
        {
            try
            {
                // searchText is optional in the query string. A missing value becomes an empty
                // string so that @Condition is still supplied to the procedure.
                if (searchText == null)
                {
                    searchText = "";
                }
                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@Condition", searchText));
                sqlParameters.Add(new SqlParameter("@iType", iSearch));
                sqlParameters.Add(new SqlParameter("@iCompany", iCompany));
                dtt = cdb.GetDataTable("xsp_t_GetDisposalFixedAsset", CommandType.StoredProcedure, sqlParameters);



                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Runs xsp_t_disposalchkgetAssetDepreciation for one asset. Status is always Success; only
        /// MessageDescription ("Available" or "No Pending Qty") and whether ResultData is an empty
        /// JSON array tell the two outcomes apart.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Disposal" })]
        [HttpGet]
        [Route("Assets/DisposalQtyChk")]
        public HttpResponseMessage DisposalQtyChk(int iAsset)
        {
            try
            {
                String _sqlCommand = "xsp_t_disposalchkgetAssetDepreciation";

                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@iAsset", iAsset));
                
                dtt = cdb.GetDataTable(_sqlCommand, CommandType.StoredProcedure, sqlParameters);
                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "Available";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Success";
                    response.MessageDescription = "No Pending Qty";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }
        /// <summary>
        /// Returns the result table of xsp_getAssetDisposalValue for one asset. An empty table
        /// gives 200 with Status Failure and "[]" as ResultData.
        /// </summary>
        [SwaggerOperation(Tags = new[] { "Disposal" })]
        [HttpGet]
        [Route("Assets/GetAssetDisposalValue")]
        public HttpResponseMessage GetAssetDisposalValue(int iAsset)
        {
            try
            {
                DataTable dtt = new DataTable();
                List<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@iAsset", iAsset));
                dtt = cdb.GetDataTable("xsp_getAssetDisposalValue", CommandType.StoredProcedure, sqlParameters);

                if (dtt.Rows.Count > 0)
                {
                    response.Status = "Success";
                    response.MessageDescription = "";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                else
                {
                    response.Status = "Failure";
                    response.MessageDescription = "No Data";
                    response.ResultData = JsonConvert.SerializeObject(dtt);
                    responseMsg = Request.CreateResponse(HttpStatusCode.OK, response);
                }
                return responseMsg;
            }
            catch (Exception ex)
            {
                response.Status = "Error";
                response.MessageDescription = ex.Message;
                responseMsg = Request.CreateResponse(HttpStatusCode.InternalServerError, response);
                l.CreateLog(this.GetType().Name + "\nMethod:" + MethodBase.GetCurrentMethod().Name + " \n" + ex.ToString());
                return responseMsg;
            }
        }

    #endregion
    }
}
