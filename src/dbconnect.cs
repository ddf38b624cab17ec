using System;
using Oracle.ManagedDataAccess.Client;

namespace initconnect
{
    /// <summary>Opens the connection that a caller hands to the dashdetails methods.</summary>
    public static class dbconnect
    {
        /// <summary>
        /// Creates and opens the OracleConnection of loLdcommon from tcConnectionstring. Returns
        /// false with the reason in gcErrormessage when it cannot be opened.
        /// </summary>
        public static bool Openconnection(Ldcommon.ldclasslibrary loLdcommon, string tcConnectionstring)
        {
            try
            {
                loLdcommon.gcConn = new OracleConnection(tcConnectionstring);
                loLdcommon.gcConn.Open();
                return true;
            }
            catch (Exception ex)
            {
                loLdcommon.gcErrormessage = "Database connection failed: " + ex.Message;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
                return false;
            }
        }
    }
}
