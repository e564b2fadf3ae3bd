/*
 * Writes an inline script into the current HTTP response that shows the message in a browser
 * alert.
 */
using System.Web;

namespace ToolsFun
{
    public class WebMsgFun
    {
        /// <summary> 以 alert 顯示訊息
        /// </summary>
        public static void Show(string msg)
        {
            // Passing true makes the encoder add the surrounding quotes, so the escaped message
            // forms a single string literal.
            HttpContext.Current.Response.Write("<script>alert(" + HttpUtility.JavaScriptStringEncode(msg, true) + ");</script>");
        }
    }
}
