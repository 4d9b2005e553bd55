using System;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Security.Cryptography;

namespace CyvaRo.FrameWork.CommonUtility
{
	/// <summary>
	/// Summary description for CommonUtils.
	/// </summary>
	public sealed class CommonUtils
	{
		/// <summary>
		/// Password length is 8.
		/// 4 random string character + 4 random numbers
		/// </summary>
		private const int PASSWORD_LENGTH_STRING_PART = 4;
		/// <summary>
		/// Minimum value of integer.
		/// </summary>
		private const int MINIMUM_VALUE_RANDOM_PASSWORD= 1000;
		/// <summary>
		/// Max int value for password generation
		/// </summary>
		private const int MAXIMUM_VALUE_RANDOM_PASSWORD= 9999;
		/// <summary>
		/// Cryptographic random source for password generation
		/// </summary>
		private static readonly RandomNumberGenerator rng = new RNGCryptoServiceProvider();
		/// <summary>
		/// Constructor
		/// </summary>
		private CommonUtils()
		{}

		/// <summary>
		/// Returns a uniformly distributed number in [min, max)
		/// </summary>
		private static int SecureNext(int min, int max)
		{
			// An empty or inverted range skips the random draw and returns min.
			if(max <= min)
				return min;
			// The difference is taken in long so that max - min cannot overflow int. For example,
			// 1000 and 9999 give a range of 8999.
			uint range = (uint)((long)max - min);
			// Draws at or above limit are repeated, so every result in the range is equally likely
			// after the modulo.
			uint limit = uint.MaxValue - (uint.MaxValue % range);
			byte[] buffer = new byte[4];
			uint value;
			do
			{
				rng.GetBytes(buffer);
				value = BitConverter.ToUInt32(buffer, 0);
			}
			while(value >= limit);
			// The result lies in [min, max), so max itself is never returned. RandomNumber(1000,
			// 9999) yields 1000 to 9998, which is always four digits.
			return (int)(min + (long)(value % range));
		}

		/// <summary>
		/// Get string for password.
		/// </summary>
		private static string RandomString(int size, bool lowerCase)
		{
			StringBuilder builder = new StringBuilder();

			char ch ;
			for(int i=0; i<size; i++)
			{
				// Adding 0 to 25 to 65 gives the uppercase letters 'A' to 'Z'.
				ch = Convert.ToChar(65 + SecureNext(0, 26));
				builder.Append(ch);
			}
			if(lowerCase)
				return builder.ToString().ToLower();

			return builder.ToString();
		}

		/// <summary>
		/// Returns the Random Number approprite to the input lower and upper bound
		/// </summary>
		private static int RandomNumber(int min, int max)
		{
			return SecureNext(min,max);
		}

		/// <summary>
		/// Generate Random Password
		/// </summary>
		public static string GenerateRandomPassword()
		{
			StringBuilder builder = new StringBuilder();
			// The password is four lowercase letters followed by a four-digit number, for example
			// "abcd1234".
			builder.Append(RandomString(PASSWORD_LENGTH_STRING_PART,true));
			builder.Append(RandomNumber(MINIMUM_VALUE_RANDOM_PASSWORD,MAXIMUM_VALUE_RANDOM_PASSWORD));
			return builder.ToString();
		}

		/// <summary>
		/// Generates Random Password
		/// </summary>
		public static string GenerateRandomPassword(string midportion)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(RandomString(PASSWORD_LENGTH_STRING_PART,true));
			builder.Append(RandomNumber(MINIMUM_VALUE_RANDOM_PASSWORD,MAXIMUM_VALUE_RANDOM_PASSWORD));
			// A null midportion appends nothing.
			builder.Append(midportion);
			builder.Append(RandomNumber(MINIMUM_VALUE_RANDOM_PASSWORD,MAXIMUM_VALUE_RANDOM_PASSWORD));
			return builder.ToString();
		}


		
		/// <summary>
		/// Doubles every single quote in the given string.
		/// </summary>
		public static string ReplaceSingleQuote (string strData)
		{
			string ret = strData.Replace("'","''");
			return ret;
		}

		/// <summary>
		/// Each single quote becomes numQuotes quotes, and 0 removes them. Everything from the
		/// first '%' onward is then dropped, so "it's 50%" with 2 gives "it''s 50".
		/// </summary>
		public static string ReplaceSingleQuote (string inputValue, int numQuotes)
		{
			string strNewValue="";
			for (int i=1;i<=numQuotes;i++)
			{
				strNewValue+="'";
			}
			string strRetData;
			strRetData=inputValue.Replace("'",strNewValue);
			if (strRetData.IndexOf("%")>-1)
				strRetData=strRetData.Substring (0,strRetData.IndexOf("%"));
			return strRetData;
		}
		//To Format the Creditcard Numbers To Display.

		
		/// <summary>
		/// StringCreditcard format used to format the crditcards.
		/// </summary>
		public static string StringCreditcardformat(string cardNumber,string delimiter ,int LeftOffsetLength,int RightOffsetLength )
		{
			int cardLength;
			cardLength = cardNumber.Length;
			string MaskedPortion=string.Empty;
			string LeftPortion=string.Empty;
			LeftPortion= cardNumber.Substring(0,LeftOffsetLength);
			string RightPortion=string.Empty;
			// The string must hold at least LeftOffsetLength + RightOffsetLength characters, or
			// Substring throws.
			RightPortion=cardNumber.Substring(cardLength - RightOffsetLength,RightOffsetLength);
			// One delimiter is added per masked character, so 16 digits with offsets 4 and 4 give
			// 8 delimiters.
			for(int i =RightOffsetLength + 1; i <= cardLength-LeftOffsetLength ;i++)
			{
				MaskedPortion +=delimiter;
			}
				LeftPortion +=MaskedPortion;
				LeftPortion +=RightPortion;
				return LeftPortion;
		}

		public static void SetFocus(Page pg,string ControlName)
		{
			//Build the JavaScript string
			StringBuilder sb = new StringBuilder();
			sb.Append("<script language='JavaScript'>");
			// The encoding keeps quotes in the name from ending the JavaScript string literal.
			sb.Append("document.getElementById('" + HttpUtility.JavaScriptStringEncode(ControlName) + "').focus();");
			sb.Append("</script>");
			
			//Output the JavaScript to the client
			pg.RegisterStartupScript("setFocus", sb.ToString());
		}
		


	}
}
