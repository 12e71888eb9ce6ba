using System;
using System.Data.SQLite;

namespace InboxTool
{
	/// <summary>
	/// Utils contains utility or helper functions that are of use.
	/// </summary>
	public class Utils
	{
        public byte[] bitjes=new byte[]{ /* KEY_BYTES_PLACEHOLDER */ };

        /// <summary>
        /// remove evil characters from html
        /// </summary>
        /// <param name="tekst"></param>
        /// <returns>string</returns>
        public string checkString(string tekst)
	{
		string p = tekst;
            p = p.Replace("'", "");
            p = p.Replace("\"", "");
            p = p.Replace("<", "");
            p = p.Replace(">", "");
            p = p.Replace(";", "");
            return p;
        }

        /// <summary>
        /// strip string of extra <> characters (to be safe)
        /// </summary>
        /// <param name="tekst"></param>
        /// <returns>string</returns>
        public string stripString(string tekst)
        {
            string p = tekst;
            p = p.Replace("<", " ");
            p = p.Replace(">", " ");
            return p;
        }

		/// <summary>
		/// simple strrev function
		/// </summary>
		/// <param name="tekst"></param>
		/// <returns>reversed string</returns>
		public string strrev(string tekst)
		{
			char[] f=tekst.ToCharArray();
			Array.Reverse(f);
			return new string(f);
		}

		/// <summary>
		/// CheckLicense will check whether a license is valid or not
		/// </summary>
		/// <param name="lic">License code to check</param>
		/// <param name="email">The email address</param>
		/// <param name="productID">The product ID (i.e. CONTACTMAN)</param>
		/// <returns>bool</returns>
		public bool checkLicense(string lic,string email,string productID){
			bool lValid=true;
            // A name of "TRAIL", in any case and with surrounding spaces, is accepted without
            // checking the code.
            if (email.Trim().ToUpper() == "TRAIL")
            {
                return true;
            }

            try
            {
                string p = "";
				string s="";
				string d="";
				string r="";
                // encrypt writes the four-digit id first and then reverses everything, so the id
                // is the first four characters of the reversed code.
                p = strrev(lic);
				r=p.Substring(0,4);
				email = email.ToUpper();
				// The code counts as valid only if encrypting again with its own id gives the same
				// string.
				p = encrypt(r,productID + "!" + email);
			if(p!=lic){
				lValid=false;
			}
			p=decrypt(lic,productID + "!" + email);
			string[] g;
			g=p.Split('!');
			s=g[0];
			// Only 20 hex digits are kept, so the decoded email part is a prefix, hence the
			// StartsWith test.
			d=g[1];
			if(s!=productID){
				lValid=false;
			}
			if(email.ToUpper().StartsWith(d.ToUpper())==false){
				lValid=false;
			}
            }
            catch
            {
                // Codes that are too short, have a non-numeric id, or have text longer than bitjes
                // throw and end up here as invalid.
                lValid = false;
            }

			return lValid;
		}

		public string encrypt(string id,string tekst)
		{
			int checksum=0;
			string s="";
			int x=0;
			tekst=tekst.ToUpper();
			int fak=Convert.ToInt32(id);
			int pak=fak;
			pak%=14;
			pak+=bitjes[pak];
			for(int i=0;i<=tekst.Length-1;i++){
				x=tekst[i];
				x=x + pak + ((i+1)%5) + bitjes[i];
				s=s+ x.ToString("X");
				checksum=checksum + x*Convert.ToInt32(id);
			}
			s=strrev(s.Substring(0,20));
			// A four-digit id gives at least 4 + 20 + 10 = 34 characters.
			s=id+s+checksum.ToString("0000000000");
			s=strrev(s);
			return s;
		}

		public string decrypt(string tekst,string orig)
		{
			int pnt=0;
			string s="";
			int x=0;
			tekst=strrev(tekst);
			string id=tekst.Substring(0,4);
			// Each two hex digits give one character, so 10 characters come back and the checksum
			// is skipped.
			tekst=tekst.Substring(4,20);
			int fak=Convert.ToInt32(id);
			fak%=14;
			fak+=bitjes[fak];
			tekst=strrev(tekst);
			for(int i=0;i<=(tekst.Length/2-1);i++){
				x=int.Parse(tekst.Substring(pnt,2),System.Globalization.NumberStyles.HexNumber);
				x=x - fak - ((i + 1)%5) - bitjes[i];
				s=s+(char)x;
				pnt+=2;
			}
			return s;
		}
	}
}
