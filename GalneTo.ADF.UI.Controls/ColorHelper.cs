using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace GalneTo.ADF.UI.Controls
{
    public static class ColorHelper
    {
        /// <summary>
        /// This function takes a string in the form "#rrggbb" and converts it to a color.
        /// </summary>
        /// <param name="hexString">   A string in the form "#rrggbb" </param>
        /// <returns>  a system.drawing.color </returns>
        public static Color HexToColor(string hexString)
        {
            Color returnColor;
            int red = 0;
            int green = 0;
            int blue = 0;

            // Any other shape, such as "#FFF" or "C1D2EE", yields White rather than an error.
            // hexString must not be null.
            if (hexString.StartsWith("#") && hexString.Length == 7)
            {
                // Each pair is parsed separately, so "#C1D2EE" gives 193, 210 and 238. A non-hex
                // digit throws FormatException.
                red = HexToInt(hexString.Substring(1, 2));
                green = HexToInt(hexString.Substring(3, 2));
                blue = HexToInt(hexString.Substring(5, 2));
                returnColor = System.Drawing.Color.FromArgb(red, green, blue);
            }
            else
            {
                returnColor = Color.White;
            }
            return returnColor;
        }

        /// <summary>
        /// Converstion helper function, calles sytem functions
        /// to convert hexString to Int32
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        private static Int32 HexToInt(string hexString)
        {
            return Int32.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
        }

    }
}
