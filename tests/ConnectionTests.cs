/*
 * Tests that each dashboard query taking a date and a library object, found by reflection, fails
 * on a connection that was never opened: it returns null, sets gcErrormessage and sets gcConn to
 * null. UpdateReportgenstats is checked to fail the same way, except that it returns 0.
 */
using System;
using System.Data;
using System.Linq;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// The connection comes from the test connection string but is never opened.
        /// </summary>
        private static ldclasslibrary NotOpen() => new ldclasslibrary { gcFirmnumber = "F1", gcConn = new OracleConnection(DatabaseTest.Connectionstring) };

        [Fact]
        public void EveryMethodGivenAConnectionThatIsNotOpenFailsWithItsMessageAndDropsTheConnection()
        {
            var loMethods = typeof(dashdetails).GetMethods()
                .Where(m => m.GetParameters().Select(p => p.ParameterType).Take(2).SequenceEqual(new[] { typeof(DateTime), typeof(ldclasslibrary) }))
                .ToList();
            // Pins the method count, so adding or dropping a query with this signature changes the
            // test.
            Assert.Equal(32, loMethods.Count);
            var ldDate = new DateTime(2024, 3, 15);
            foreach (var loMethod in loMethods)
            {
                ldclasslibrary loLdcommon = NotOpen();
                // ProbableShortagedeliveries also takes a date, ObligationTally the custodian switch
                object[] loArguments = loMethod.GetParameters().Select(p => p.ParameterType == typeof(int) ? (object)1 : ldDate).ToArray();
                // The library object replaces the date that the mapping put in the second place.
                loArguments[1] = loLdcommon;
                object loResult = loMethod.Invoke(new dashdetails(), loArguments);
                Assert.True(loResult == null, loMethod.Name);
                Assert.False(string.IsNullOrEmpty(loLdcommon.gcErrormessage), loMethod.Name);
                Assert.True(loLdcommon.gcConn == null, loMethod.Name);
            }

            ldclasslibrary loStats = NotOpen();
            Assert.Equal(0, new dashdetails().UpdateReportgenstats(loStats, true, "user", ldDate, 1, 1, 0, 0, "Daily"));
            Assert.False(string.IsNullOrEmpty(loStats.gcErrormessage));
            Assert.Null(loStats.gcConn);
        }
    }
}
