/*
 * Checks that a failing Sttdifference query returns null, writes a Selection Error message naming
 * the method into gcErrormessage, and leaves gcConn null.
 */
using Ldcommon;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class SttdifferenceTests : DatabaseTest
    {
        [Fact]
        public void SttdifferenceFailsWithTheDatabasesErrorAndDropsTheConnection()
        {
            ldclasslibrary loLdcommon = Connect("1");

            Assert.Null(Dashdetails.Sttdifference(Date(2024, 3, 15), loLdcommon));
            Assert.Matches(@"^Selection Error!!! \S.*\nMethod Name:Sttdifference,", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
        }
    }
}
