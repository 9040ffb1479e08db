/*
 * Checks a license key against this machine, a product code and version, and the current date, and
 * warns through message boxes when the key is invalid or expiring. GetInfo derives a machine
 * number from a named Ethernet adapter. BuildLicense encodes an expiry date, that number and the
 * product values into a key, and IsLicenceValid rebuilds that key to compare. The public Validate
 * overloads use the local clock. ValidateDatabase reads the stored key and the server date over
 * the given connection, and both go through ValidateInternal.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using BelbeRel;

namespace ObdaZo
{
    public static class License
    {
        private static readonly DateTime TimeBomb = new DateTime(2014, 1, 1);

        /// <summary>
        /// Reads the first eight characters as ddMMyyyy and returns DateTime.MinValue on any
        /// failure, which callers treat as "no valid date". The dashed string is parsed with
        /// DateTime.TryParse under the current culture.
        /// </summary>
        private static DateTime GetLicenseDate(string licenseKey)
        {
            int dd;
            int mm;
            int yyyy;
            DateTime licenseDate;

            if (licenseKey.Length < 8)
                return DateTime.MinValue;

            if (!int.TryParse(licenseKey.Substring(0, 2), out dd))
                return DateTime.MinValue;

            if (!int.TryParse(licenseKey.Substring(2, 2), out mm))
                return DateTime.MinValue;

            if (!int.TryParse(licenseKey.Substring(4, 4), out yyyy))
                return DateTime.MinValue;

            return DateTime.TryParse(licenseKey.Substring(0, 2) + "-" + licenseKey.Substring(2, 2) + "-" + licenseKey.Substring(4, 4), out licenseDate) ? licenseDate : DateTime.MinValue;
        }

        private static bool IsValidAdapterName(string adapterName)
        {
            if (adapterName == "server local area connection")
                return true;

            if (adapterName == "local area connection")
                return true;

            if (adapterName == "ligação de área local")
                return true;

            if (adapterName == "ligação de rede local do servidor")
                return true;

            if (adapterName == "zecafil")
                return true;

            return false;
        }

        /// <summary>
        /// Returns the hash of the physical address of the first Ethernet adapter whose lower-cased
        /// name is in the accepted list, or 0 if none matches. The result may be negative.
        /// </summary>
        public static int GetInfo()
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface networkInterface in networkInterfaces)
            {
                // Ethernet
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                    continue;

                if (!IsValidAdapterName(networkInterface.Name.ToLower()))
                    continue;

                return networkInterface.GetPhysicalAddress().GetHashCode();
            }

            return 0;
        }

        /// <summary>
        /// Computes a mod-97 check value over the digits of |value| with "00" appended. For
        /// example, value 5 gives "500", so sum = 5·(100 % 97) = 15 and the result is "83". Results
        /// range from 2 to 98, so they have one or two digits.
        /// </summary>
        private static string CheckDigit(long value)
        {
            string digits = Math.Abs(value) + "00";
            double sum = 0;

            for (int i = digits.Length; i > 0; i--)
            {
                double pow = Math.Pow(10, i - 1) % 97;
                long digit = Convert.ToInt64(digits.Substring(digits.Length - i, 1));
                sum += pow * digit;
            }

            double result = 98 - (sum % 97);

            return result.ToString();
        }

        /// <summary>
        /// The key is the eight-digit expiry date, then the decimal sum of that date as a number
        /// plus info, productCode and productVersion, then that sum's check digits. A negative info
        /// can make the sum negative, and CheckDigit uses its absolute value.
        /// </summary>
        private static string BuildLicense(int info, long productCode, long productVersion, DateTime dateTime)
        {
            string validDate =
                dateTime.Day.ToString().PadLeft(2, '0')
                + dateTime.Month.ToString().PadLeft(2, '0')
                + dateTime.Year.ToString();

            long keyValue = Convert.ToInt64(validDate) + info + productCode + productVersion;

            return validDate + keyValue + CheckDigit(keyValue);
        }

        private static bool ValidateInternal(int info, long productCode, long productVersion, string licenseKey, string product, DateTime dateTimeNow)
        {
            // For the Validate overloads dateTimeNow is already DateTime.Now, so this check only
            // fails for database validation, where the server date is passed in. A server-date
            // read failure returns MinValue and also lands here.
            DateTime now = DateTime.Now;

            if (dateTimeNow.Date != now.Date)
            {
                MessageBox.Show("Licença inválida." + Environment.NewLine + "A data do servidor é diferente da data do computador.", product, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (!IsLicenceValid(licenseKey, info, productCode, productVersion, dateTimeNow))
            {
                MessageBox.Show("Licença inválida." + Environment.NewLine + string.Format("Indique o código '{0}' ao fornecedor, de modo a obter a licença.", info), product, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            LicenceDateExpiring(licenseKey, info, product, dateTimeNow);
            return true;
        }

        /// <summary>
        /// A case-insensitive "demo" key passes only before TimeBomb. Otherwise the key must expire
        /// today or later and must match exactly, case included, the key rebuilt from its own
        /// embedded date.
        /// </summary>
        private static bool IsLicenceValid(string licenseKey, int info, long productCode, long productVersion, DateTime dateTimeNow)
        {
            if (licenseKey.ToLower() == "demo" && dateTimeNow < TimeBomb)
                return true;

            DateTime licenseDate = GetLicenseDate(licenseKey);
            if (licenseDate == DateTime.MinValue || licenseDate.Date < dateTimeNow.Date)
                return false;

            return BuildLicense(info, productCode, productVersion, licenseDate) == licenseKey;
        }

        private static void LicenceDateExpiring(string licenseKey, int info, string product, DateTime dateTimeNow)
        {
            if (licenseKey.ToLower() == "demo" && dateTimeNow < TimeBomb)
                return;

            DateTime licenseDate = GetLicenseDate(licenseKey);
            // dateTimeNow keeps its time of day, so Days is truncated. A key expiring today gives
            // a negative span of under a day, and Days is 0.
            TimeSpan ts = licenseDate.Date.Subtract(dateTimeNow);
            if (ts.Days < 31)
                MessageBox.Show(string.Format("Licença válida por {0} dias.", ts.Days) + Environment.NewLine + string.Format("Indique o código '{0}' ao fornecedor, de modo a obter a licença.", info), product, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// An empty return, on a query error, fails GetLicenseDate's length check and so is
        /// rejected as an invalid license. BeginTransaction is outside the try, so its exceptions
        /// reach the caller.
        /// </summary>
        private static string GetLicenseKey(SqlConnection sqlConnection, int info, IWin32Window ownerWindow, string logFile, string product)
        {
            string result;
            SqlTransaction transaction = sqlConnection.BeginTransaction();

            try
            {
                using (SqlDataAccess sqlDataAccess = new SqlDataAccess())
                {
                    result = sqlDataAccess.ExecuteScalar<string>(transaction, "",
                        @"  select	KeyValue
                        from    ObdaZo
                        where   info = @Info",
                        new SqlParameter("Info", info));
                }

                transaction.Commit();
                return result;
            }
            catch (Exception ex)
            {
                transaction.Rollback();

                ExceptionPublisher.PublishAndShowErrorMessage(ownerWindow, ex, logFile, product, string.Format("Não foi possível ler a licença dado o info '{0}'.", info));

                return "";
            }
        }

        private static DateTime GetDateTimeNow(SqlConnection sqlConnection, IWin32Window ownerWindow, string logFile, string product)
        {
            SqlTransaction transaction = sqlConnection.BeginTransaction();
            try
            {
                DateTime result;

                using (SqlDataAccess sqlDataAccess = new SqlDataAccess())
                {
                    // Converting through style 104 (dd.mm.yyyy) and back drops the time, leaving
                    // the server's date at midnight.
                    result = sqlDataAccess.ExecuteScalar<DateTime>(transaction, DateTime.MinValue, "select convert( datetime, convert(varchar, getdate(), 104), 104)");
                }

                transaction.Commit();
                return result;
            }
            catch (Exception ex)
            {
                transaction.Rollback();

                ExceptionPublisher.PublishAndShowErrorMessage(ownerWindow, ex, logFile, product, string.Format("Não foi possível ler a data actual."));

                return DateTime.MinValue;
            }
        }

        public static bool Validate(string product, long productCode, long productVersion, string licenseKey)
        {
            int info = GetInfo();

            return ValidateInternal(info, productCode, productVersion, licenseKey, product, DateTime.Now);
        }

        public static bool Validate(Product product, long productVersion, string licenseKey)
        {
            int info = GetInfo();

            // The enum's numeric value serves as the product code, and its name is the message box
            // title.
            return ValidateInternal(info, (int)product, productVersion, licenseKey, product.ToString(), DateTime.Now);
        }

        /// <summary>
        /// The connection must already be open for BeginTransaction. The key lookup and date read
        /// each run in their own transaction before validation.
        /// </summary>
        public static bool ValidateDatabase(SqlConnection sqlConnection, Product product, long productVersion, IWin32Window ownerWindow, string logFile)
        {
            int info = GetInfo();
            string licenseKey = GetLicenseKey(sqlConnection, info, ownerWindow, logFile, product.ToString());
            DateTime dateTimeNow = GetDateTimeNow(sqlConnection, ownerWindow, logFile, product.ToString());

            return ValidateInternal(info, (int)product, productVersion, licenseKey, product.ToString(), dateTimeNow);
        }
    }
}
