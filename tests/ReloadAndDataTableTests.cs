using System;
using System.Data;
using System.Linq;
using log4net.Appender;
using log4net.Config;
using lib.span.DataEntity;
using lib.span.SpanInfo;
using Mono.Data.Sqlite;
using Xunit;

public class ReloadAndDataTableTests
{
    static long Count(String iTable)
    {
        using (SqliteConnection conn = new SqliteConnection("Data Source=SDRiskDataEntity.db"))
        {
            conn.Open();
            return (long)new SqliteCommand("SELECT COUNT(*) FROM " + iTable, conn).ExecuteScalar();
        }
    }

    [Fact]
    public void ReloadingWritesEachRecordOnceAndAnUnknownSourceChangesNothing()
    {
        SpanInfoController ctrl = SpanInfoControllerTests.LoadSamples();
        ctrl.ReloadAllSpanFiles("tester");
        ctrl.ReloadAllSpanFiles("tester");
        ctrl.ReloadSpanFile("tester", "CME");
        MemoryAppender log = new MemoryAppender();
        BasicConfigurator.Configure(log);
        ctrl.ReloadSpanFile("tester", "ZZ");
        Assert.Equal(new long[] { 4, 3, 1 }, new[] { Count("RSK_SPAN_REC81"), Count("RSK_SPAN_REC60"), Count("RSK_SPAN_REC14") });
        Assert.Contains(log.GetEvents(), e => e.RenderedMessage == "Unknown SPAN source ZZ");
        Assert.NotNull(ctrl.GetSpanInfoFactory("CME"));
    }

    static DataTable Table(String iColumns, params Object[][] iRows)
    {
        DataTable table = new DataTable();
        foreach (String column in iColumns.Split(','))
            table.Columns.Add(column);
        foreach (Object[] row in iRows)
            table.Rows.Add(row);
        return table;
    }

    [Fact]
    public void DataTablesBuildTheCachesWithMultipliedValues()
    {
        SpanInfoController ctrl = SpanInfoController.Instance;
        ctrl.ClearAllSpanInfo();
        ctrl.FenmezoConstructSpanInfoData(
            Table("SPAN_SOURCE_ID,SPAN_EXCH_CODE,COMB_COMMOD_CODE,PRODUCT_ID,SPAN_PROD_CODE,CONTRACT_TYPE,CONTRACT_PERIOD,OPTION_PERIOD,STRIKE,DELTA,PRICE,VALUE_FACTOR,PRICE_SCAN,SOM_RATE,SCAN_RISK",
                  new Object[] { "HK", "HKF", "HSI", "P1", "HSI", "F", "202703", "", "0", "1", "20000", "50", "100", "0", String.Join(",", Enumerable.Repeat("-10", 16)) }),
            Table("SPAN_EXCH_CODE,COMB_COMMOD_CODE,PRIORITY,TIER_A,TIER_B,CHARGE_RATE", new Object[] { "HKF", "HSI", "1", "01", "02", "100" }),
            Table("SPAN_EXCH_CODE,COMB_COMMOD_CODE,TIER,START_PERIOD,END_PERIOD", new Object[] { "HKF", "HSI", "01", "202701", "202712" }), 2);
        ctrl.FenmezoConstructInterCommodSprdCredit(Table("SPAN_SOURCE_ID,PRIORITY,CREDIT_RATE,LEG_EXCH_CODE,LEG_COMB_COMMOD,LEG_DELTA_RATIO",
            new Object[] { "HK", "1", "0.5", "HKF", "HSI", "1" }, new Object[] { "HK", "1", "0.5", "HKF", "MHI", "-1" }));
        ctrl.PelvodexConstructRefPrice(Table("PRODUCT_ID,REF_PRICE", new Object[] { "P1", "21000" }));
        ctrl.FenmezoConstructCCY(Table("FROM_CCY,TO_CCY,RATE", new Object[] { "HKD", "CNY", "0.5" }));

        SpanInfoFactory factory = ctrl.GetSpanInfoFactory("HKF");
        SpanPositionData series = factory.SeriesList["HSI|F|202703||0"];
        Assert.Equal(new[] { -20m, 21000m, 200m }, new[] { series.ScanRisk[15], series.Price, factory.PriceScanList["HSI"] });
        Assert.Equal("01", factory.CombCommodList["HSI"].IntraMonthList.Single().Tier);
        Assert.True(ctrl.IsContainSPANItem("P1"));
        Assert.False(ctrl.IsContainSPANItem("P2"));
        Assert.True(ctrl.IsExistedInterCommodSprdCr("HK", "HKF", "MHI"));
        Assert.Equal(2m, ctrl.AllCcyRateCache["CNYHKD"].Rate);
    }
}
