/*
 * Maps a numeric error code to its message with a switch: codes 1, 205, 860 and 861 have fixed
 * texts, and any other code n gives "Error code n".
 */
namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>The message of one of the library's error codes.</summary>
        private string ErrorCode(int tnCode)
        {
            switch (tnCode)
            {
                case 1: return "Database connection is not open.";
                case 205: return "Please run the application as a 64 bit process.";
                case 860: return "Records fetched successfully.";
                case 861: return "Error while fetching records: ";
                default: return "Error code " + tnCode.ToString();
            }
        }
    }
}
