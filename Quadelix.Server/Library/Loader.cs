/*
 * Gives the loaders their shared text helpers. Clean strips characters from names before they go
 * into the library. GetSearchID turns a name into the code of its first letter, from "65" to "90",
 * which searches match against. Both use GetAsciiInt, which encodes one character with
 * ASCIIEncoding through static one-element buffers.
 */
namespace Quadelix.Library
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.IO;
  using System.Xml.Schema;
  

  public abstract class Loader
  { 
    private static ASCIIEncoding _Encoding = new ASCIIEncoding();
    private static byte[] _WorkingByte = new byte[1];
    private static char[] _WorkingChar = new char[1];    
           
    public static string GetSearchID(string data)
    {
      string workingData = Clean(data.ToUpper());      
      return ConvertCharToAscii(workingData);
    }    

    public static string ConvertCharToAscii(string workingData)
    {
      string resultantData = string.Empty;
      
      int asciiData = 0;
      if(workingData.Length > 0) asciiData = GetAsciiInt(workingData.Substring(0,1));
      
      // Anything below 'A', including an empty string and digits, becomes "65", and anything above
      // 'Z', such as a lower-case letter, becomes "90". For example, "ZAPPA" gives "90" and "MOBY"
      // gives "77".
      if(asciiData < 65)
      {
        resultantData = "65";
      }else if(asciiData > 90 || asciiData == 62)
      {
        resultantData = "90";
      }else
      {
        resultantData = asciiData.ToString();
      }
      return resultantData;
    }

    private static int GetAsciiInt(string c)
    {
      _WorkingChar[0] = Convert.ToChar(c);
      _Encoding.GetBytes(_WorkingChar, 0, 1, _WorkingByte, 0);
      return Convert.ToInt32(_WorkingByte[0]);
    }      
    
    internal static string Clean(string s)
    {
      char[] illegal = Path.GetInvalidFileNameChars();

      int position = s.IndexOfAny(illegal);

      while (position >= 0)
      {
          s = s.Remove(position, 1);
          position = s.ToString().IndexOfAny(illegal);
      }
                      
      position = s.Length;

      string resultantText = "";
              
      for(int i = 0; i < position; i++)
      {
        string segment = s.Substring(i, 1);
        int asciiVal = GetAsciiInt(segment);
        // Keeps codes 32 to 57 and 65 and up, dropping control characters and ':' through '@'. A
        // non-ASCII letter is encoded as '?' and so removed, which turns "Björk" into "Bjrk".
        if(asciiVal > 31 && (asciiVal < 58 || asciiVal > 64))
        {
          resultantText += segment;
        }
      }

      return resultantText;
    }

    /// <summary>
    /// Passed to XmlSchema.Read by both loaders; because a handler is given, problems reading the
    /// schema are reported here instead of being thrown, and this body ignores them.
    /// </summary>
    public void SchemaValidationHandler(object sender, EventArgs e) 
    {      
    }
  }
}
