/*
 * Holds one Wi-Fi network entry: name, password, signal strength, authentication label, and
 * secured and saved flags, each read and written through get/set pairs.
 */
using System;
using System.Text;

namespace HardwareInterface
{
	public class RawWiFi
	{
        /// <summary>
        /// Level values ordered from low 0 to high 2.
        /// </summary>
        public const int LV_HIGH = 2;
        public const int LV_NORMAL = 1;
        public const int LV_LOW = 0;

        public static string STD_PREFIX = "SDV-";

        /// <summary>
        /// Authentication labels as text. The auth field is a plain string, so other values are
        /// stored exactly as given.
        /// </summary>
        public static string WEP = "WEP";
		public static string WPA = "WPA";
		public static string WPA2 = "WPA2";
        public static string OPEN = "OPEN";
        public static string WPA_WPA2 = "WPA/WPA2";

        private string name;
        private string password;
        private int strength;
        string auth;
        bool saved;

		public String getName(){
			return this.name;
		}

        public void setName(string name)
        {
            this.name = name;
        }

        public string getPassword()
        {
            return password;
        }

        public void setPassword(string password)
        {
            this.password = password;
        }

        public int getStrength()
        {
            return strength;
        }

        public void setStrength(int strength)
        {
            this.strength = strength;
        }

        public string getAuth()
        {
            return auth;
        }

        public void setAuth(string auth)
        {
            this.auth = auth;
        }

        bool isSecured;
        public bool getSecured()
        {
            return isSecured;
        }

        public void setSecured(bool isSecured)
        {
            this.isSecured = isSecured;
        }

        public bool isSaved()
        {
            return saved;
        }

        public void setSaved(bool saved)
        {
            this.saved = saved;
        }

        /// <summary>
        /// Password is not a parameter here and stays null until setPassword is called.
        /// </summary>
        public RawWiFi(string name, bool saved, int strength, string auth, bool isSecured)
        {
            this.name = name;
            this.saved = saved;
            this.strength = strength;
            this.auth = auth;
            this.isSecured = isSecured;
        }

        /// <summary>
        /// The output includes the password as set; null string fields append nothing.
        /// </summary>
        public override String ToString()
        {
            return new StringBuilder().Append("CCWiFi [name=").Append(name)
                    .Append(", password=").Append(password)
                    .Append(", strength=").Append(strength)
                    .Append(", auth=").Append(auth)
                    .Append(", isSecured=").Append(isSecured)
                    .Append("]").ToString();
        }
	}
}
