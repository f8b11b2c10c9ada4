using System;
using System.Data;
using Xunit;

namespace EDPortal.BLL.Tests
{
    [Collection("db")]
    public class SmokeTests
    {
        private readonly DbFixture db;
        public SmokeTests(DbFixture db) { this.db = db; }

        [Fact]
        public void Smoke()
        {
            object v = AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, "SELECT TOP 1 COUNT(*) FROM OrganizationUsers");
            Assert.IsType<int>(v);
            DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, "DECLARE @y VARCHAR(4)\nSELECT @y = CONVERT(Date, '2024')\nSELECT @y + '-06-30' AS D, DATEDIFF(YEAR, '2010-03-01', @y + '-06-30') AS N, ISNULL(NULL, 'x') AS X");
            Assert.Equal("2024-06-30", ds.Tables[0].Rows[0]["D"]);
            Assert.Equal(14, ds.Tables[0].Rows[0]["N"]);
        }
    }
}
