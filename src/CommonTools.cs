/*
 * Static helpers: an integer ID taken from the clock, and directory creation that reports any
 * failure as false instead of throwing.
 */
using System;

namespace BELROREL.DICOMSDK.Login
{
    public class CommonTools
    {
        /// <summary>
        /// The cast keeps only the low 32 bits of the tick count, so the value can be negative.
        /// </summary>
        public static int TransactionID { get { return (int)DateTime.Now.Ticks; } }


        public static bool CreatePath(string path)
        {
            try
            {
                if (System.IO.Directory.Exists(path))
                {
                    return true;
                }
                System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
    }
}
