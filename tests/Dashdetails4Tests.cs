using Ldcommon;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class Dashdetails4Tests : DatabaseTest
    {
        [Fact]
        public void SttdifferenceFailsWithTheDatabasesErrorAndDropsTheConnection()
        {
            ldclasslibrary loLdcommon = Connect("1");

            Assert.Null(Dashdetails.Sttdifference(Date(2024, 3, 15), loLdcommon));
            Assert.StartsWith("Selection Error!!! 42601: syntax error", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
        }
    }
}
