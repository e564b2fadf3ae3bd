/*
 * Converts any object to an int by trimming its string form and parsing it, with 0 as the
 * fallback.
 */
namespace ToolsFun
{
    public class StrFun
    {
        /// <summary> 轉為整數，null、空白或非數字為 0
        /// </summary>
        public static int atoi(object value)
        {
            int result = 0;
            if (value != null)
            {
                // TryParse sets result to 0 on failure, so "12a" gives 0, while " 42 " gives 42.
                int.TryParse(value.ToString().Trim(), out result);
            }
            return result;
        }
    }
}
