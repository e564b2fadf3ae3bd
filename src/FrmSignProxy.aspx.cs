/*
 * Turns a form number from the query string into a redirect to the page that handles that record.
 * Page_Load reads "sn" (or "acmWordNum" when "sn" is empty) and FormType, then splits the number
 * into source, word number and optional re-sign number, and maps FormType to a role. It stores
 * these in private fields that Redirct, GetActData and GetMenuData read later, so all parsing must
 * finish before Redirct runs. When the record or menu is missing, the page shows a message and
 * ends the response. Non-'B' numbers may first be forwarded unchanged to another path, depending
 * on the connection string.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DB.Sign.DAT;

namespace UI.Sign.Web
{
    public partial class FrmSignProxy : System.Web.UI.Page
    {
        /// <summary>
        /// Raw form number: its first character marks the source, and a hyphen marks a re-sign
        /// number.
        /// </summary>
        private string sn = "";
        private string nodename = "";
        private string acmDataSoure = "";    //來源為公務 or 基金
        private string FormName = "";        //輸出畫面為 簽證 or 再簽

        /// <summary>
        /// Set by GetDataType from the record; stays empty unless the record's kind is "TCase".
        /// </summary>
        private string DataType = "";        //  null  or 委辦
        private string proxy_acmWordNum = "";
        private string acmWordNum = "";
        private string FormType = "";
        private string modType = "";

        private int acmno = 0;
        /// <summary>
        /// Number after the hyphen in a re-sign form; stays 0 for 簽證, and GetActData passes it on
        /// in that case too.
        /// </summary>
        private int acmNo1 = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.AddHeader("P3P", "CP=\"IDC DSP COR ADM DEVi TAIi PSA PSD IVAi IVDi CONi HIS OUR IND CNT\"");

            sn = Request.QueryString["sn"];
            nodename = Request.QueryString["nodename"];
            //關聯上層傳來的FormType
            FormType = Request.QueryString["FormType"];
            //取得上層傳來的參數字串
            proxy_acmWordNum = Request.QueryString["acmWordNum"];

            //上層的參數字串可能為sn或acmWordNum，因此作此判斷
            if (string.IsNullOrEmpty(sn))
            {
                // Callers may send the number as "acmWordNum" instead of "sn"; "sn" wins when both
                // are present.
                if (!string.IsNullOrEmpty(proxy_acmWordNum))
                {
                    sn = proxy_acmWordNum;
                }
            }

            //去除前後空白
            if (!string.IsNullOrEmpty(sn))
            {
                // Trimmed so that leading spaces don't hide the prefix character or shift the
                // substring below.
                sn = sn.Trim();
            }
            if (!string.IsNullOrEmpty(FormType))
            {
                FormType = FormType.Trim();
            }

            //判斷目的
            //1. 拆解字串
            //2. 判斷連結入口
            //3. 判斷 FormType 權限  (目前使用網址上的FormType)
            //4. 合併字串到目的連結入口
            if (!string.IsNullOrEmpty(sn))
            {
                if (sn.Length > 0)
                {
                    // Only a leading 'B' means 公務; every other first character is treated as 基金.
                    if (sn[0] == 'B')
                    {
                        acmDataSoure = "公務";
                    }
                    else
                    {
                        acmDataSoure = "基金";

                        //先作簡易處理，測試環境轉到新網址
                        var SqlDbConnStr = System.Web.Configuration.WebConfigurationManager.ConnectionStrings["SqlDbConnStr"].ToString();

                        //如果連線字串為HPAGFC則不轉址，否則轉至測試新網址
                        if (!SqlDbConnStr.Contains("HPAGFC"))
                        {
                            // Rebuilds the whole incoming query with each key and value
                            // URL-encoded, for example "?sn=C12&FormType=A1", so the forwarded
                            // page gets the same parameters. Response.Redirect ends the response,
                            // so nothing after it runs.
                            int intParamCount = 0;
                            string urlParam = "";
                            foreach (string key in Request.QueryString.AllKeys)
                            {
                                if (intParamCount == 0)
                                {
                                    urlParam = urlParam + "?";
                                }
                                else if (intParamCount > 0)
                                {
                                    urlParam = urlParam + "&";
                                }
                                urlParam = urlParam + HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(Request.QueryString[key]);

                                intParamCount = intParamCount + 1;
                            }

                            string redirectUrl = "../HPAGFC/UI.Sign.Web/FrmSignProxy.aspx" + urlParam;
                            Response.Redirect(redirectUrl);
                        }
                    }

                    // Drops the prefix character, for example "C123-2" becomes "123-2", and then
                    // "123" with acmNo1 = 2 once split.
                    acmWordNum = sn.Substring(1, sn.Length - 1);
                    if (sn.Contains("-"))
                    {
                        FormName = "再簽";
                        string[] tempAry = acmWordNum.Split('-');
                        if (tempAry.Length > 1)
                        {
                            acmWordNum = tempAry[0];
                            acmNo1 = ToolsFun.StrFun.atoi(tempAry[1]);
                        }
                    }
                    else
                    {
                        FormName = "簽證";
                    }

                    // The role becomes a lookup key for the menu, so any FormType not listed here,
                    // including null, maps to 無權限 and is unlikely to match a menu.
                    switch (FormType)
                    {
                        case "S8":
                            modType = "承辦人";
                            break;
                        case "S9":
                            modType = "承辦人";
                            break;
                        case "A5":
                            modType = "控帳";
                            break;
                        case "A1":
                            modType = "主計";
                            break;
                        case "A2":
                            modType = "主計";
                            break;
                        case "R9":
                            modType = "檢視";
                            break;
                        default:
                            modType = "無權限";
                            break;
                    }

                    // Must come after the fields above are set, because Redirct and the queries it
                    // calls read them.
                    Redirct();
                }

            }
            else
            {
                // Reached when neither "sn" nor "acmWordNum" was supplied.
                ToolsFun.WebMsgFun.Show("表單編號空白");
                Response.End();
            }
        }

        /// <summary>
        /// Checks that the record exists and then finds its menu entry. From the first menu row it
        /// builds "../{mnuUrl}?MenuID=…&amp;acmwordnum=…&amp;FormType=…" and adds acmNo1 for 再簽.
        /// </summary>
        private void Redirct()
        {
            string MenuPath = "";
            string MenuID = "";
            string Redirect = "";

            //檢查是否可以填入，無資料則無法填入
            DataTable dtAct = GetActData();
            if (dtAct.Rows.Count > 0)
            {
                //如果是再簽資料筆數為0則不轉入，
                //再簽之前的程序跟簽證差不多
                //之前的程序會拆解字串，但資料不再簽證中
                if (FormName == "再簽")
                {
                    // For a re-sign form the record can exist while its re-sign count is zero;
                    // that case is treated as not found.
                    int actVisa1Count = ToolsFun.StrFun.atoi(dtAct.Rows[0]["actVisa1Count"].ToString());
                    if (actVisa1Count == 0)
                    {
                        ToolsFun.WebMsgFun.Show("無法找到該筆資料，已被過濾掉。");
                        // Ends the response so that no menu lookup or redirect follows.
                        Response.End();
                    }
                }


                //取得資料類型，目前只有判斷是否為委辦
                DataType = GetDataType(dtAct);
                //取得連結入口網址與其他相關參數
                DataTable dt = GetMenuData();
                if (dt.Rows.Count > 0)
                {
                    MenuPath = dt.Rows[0]["mnuUrl"].ToString();
                    MenuID = dt.Rows[0]["PK_MnuNo"].ToString();
                    // With mnuUrl "X.aspx", PK_MnuNo 7, acmWordNum "123" and FormType "A1", this
                    // gives "../X.aspx?MenuID=7&acmwordnum=123&FormType=A1".
                    Redirect = "../" + MenuPath + "?MenuID=" + MenuID + "&acmwordnum=" + HttpUtility.UrlEncode(acmWordNum) + "&FormType=" + HttpUtility.UrlEncode(FormType);
                    if (FormName == "再簽")
                    {
                        Redirect = "../" + MenuPath + "?MenuID=" + MenuID + "&acmwordnum=" + HttpUtility.UrlEncode(acmWordNum) + "&acmNo1=" + acmNo1 + "&FormType=" + HttpUtility.UrlEncode(FormType);
                    }

                }

                //轉址
                if (!string.IsNullOrEmpty(Redirect))
                {
                    // Redirect stays empty only when the menu query returned no rows.
                    Response.Redirect(Redirect);
                }
                else
                {
                    ToolsFun.WebMsgFun.Show("找不到單元可顯示該筆資料。");
                    Response.End();
                }



            }
            else
            {
                ToolsFun.WebMsgFun.Show("無法找到該筆資料，已被過濾掉。");
                Response.End();
            }






        }

        /// <summary>
        /// Passes the four classification values as named parameters to the menu query; only the
        /// first returned row is used by Redirct.
        /// </summary>
        private DataTable GetMenuData()
        {
            DB.Sign.DAT.Sign tmpSign = new DB.Sign.DAT.Sign();
            Dictionary<string, string> pList = new Dictionary<string, string>();
            pList.Add("acmDataSoure", acmDataSoure);//公務 or 基金
            pList.Add("FormName", FormName);        //簽證 or 再簽
            pList.Add("modType", modType);
            pList.Add("DataType", DataType);        //委辦

            return tmpSign.SelectSysMenuData(pList);

        }

        private DataTable GetActData()
        {
            // The year comes from the session value default_Year rather than the query string.
            int yearlist = ToolsFun.StrFun.atoi(Session["default_Year"]);
            DB.Sign.DAT.Sign tmpSign = new DB.Sign.DAT.Sign();
            return tmpSign.SelectActMainData(yearlist, acmWordNum, acmNo1);
        }


        /// <summary> 取得資料類別
        /// 
        /// </summary>
        /// <param name="dt"></param>
        /// <returns>委辦</returns>
        private string GetDataType(DataTable dt)
        {
            string returndata = "";
            if (dt.Rows.Count > 0)
            {
                // Only the first row's acmKidNum is read, and only "TCase" yields 委辦.
                string ActKind = dt.Rows[0]["acmKidNum"].ToString();
                if (ActKind == "TCase")
                {
                    returndata = "委辦";
                }
            }
            return returndata;
        }

    }
}
