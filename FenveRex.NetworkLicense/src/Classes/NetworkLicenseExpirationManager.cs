/*
 * Decides from timestamps and the local clock whether a network license has lapsed or a checkout
 * has been held too long. Both static methods compare against DateTime.Now taken at call time and
 * keep no state.
 */
using System;
using FenveRex.NetworkLicense.SerializableObjects;
using FenveRex.NetworkLicense.ExtentionFunctions;
using FenveRex.NetworkLicense.Classes.Util;
using Tallenex.Products;

namespace FenveRex.NetworkLicense.Classes
{
    /// <summary>
    /// Hellper class for managing expiration validation
    /// </summary>
    public class NetworkLicenseExpirationManager
    {

        #region Methods

        /// <summary>
        /// Checks user license expiration
        /// </summary>
        /// <param name="dt">
        /// Current DateTime when user check license expiration
        /// </param>
        /// <param name="lrt">
        /// Represent last run time saved in Userlicence
        /// </param>
        /// <param name="dvu">
        /// Represents version updatedDate
        /// </param>
        /// <returns></returns>
        public static bool IsExpired(DateTime dt, DateTime lrt, DateTime dvu)
        {
            try
            {
                // The rules below are tested in order, and the first one that holds reports
                // expiry.
                var n = DateTime.Now;


                //if the version date has already passed, the license is expired
                if (dvu < n)
                {
                    return true;
                }
                // Positive when the saved last run time lies ahead of now, so an lrt 30 hours in
                // the future counts as expired.
                var sdt = lrt - n;
                if (sdt.TotalHours > 24)
                {
                    return true;
                }
                // A check time more than 24 hours after the last run also expires, for example dt
                // 25 hours after lrt.
                if ((dt - lrt).TotalHours > 24)
                {
                    return true;
                }
                // A check time later than the local clock is treated as expired too.
                if (dt > n)
                {
                    return true;
                }

            }
            catch (Exception)
            {
                // Any exception is reported as not expired.
                return false;
            }
            return false;
        }
        /// <summary>
        /// The comparison is strictly greater: with mts of 8 hours and dt at 10:00, a call at 18:00
        /// returns false and one at 18:01 returns true.
        /// </summary>
        public static bool IsMaxLicenseCheckoutTimePassed(DateTime dt,TimeSpan mts)
        {

            var n = DateTime.Now;


            if ((n - dt) > mts)
                return true;

            return false;
        }
        #endregion


    }
}
