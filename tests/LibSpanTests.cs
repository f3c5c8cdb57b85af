/*
 * xUnit tests that drive the shared SpanInfoController.Instance through sample SPAN files and
 * DataTables. They check record parsing, cache lookups, reloads into the entity store, log events
 * and SPAN margin figures. Because every test uses the same instance, tests that need loaded data
 * clear it and load again first. The assembly attribute turns off parallel runs so no two tests
 * touch that state at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using lib.span;
using lib.span.DataEntity;
using lib.span.RiskControl;
using lib.span.SpanInfo;
using log4net.Appender;
using log4net.Config;
using lib.common.database;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LibSpanTests
{
    /// <summary>
    /// ClearAllSpanInfo comes before ConstructAllSpanInfo so each caller starts from the three
    /// sample control files alone, not from data left by an earlier test.
    /// </summary>
    static SpanInfoController LoadSamples()
    {
        SpanInfoController ctrl = SpanInfoController.Instance;
        ctrl.ClearAllSpanInfo();
        ctrl.ConstructAllSpanInfo("data/ctrl.xml", "data/orgmast.xml", "data/exchinfo.xml");
        return ctrl;
    }

    [Fact]
    public void ReaderHandsOutTheFormatAndSignedImpliedDecimals()
    {
        RSK_SPAN_CTRL c = new RSK_SPAN_CTRL();
        String[] pa2 = File.ReadAllLines("data/sample.pa2");
        String cme, london;
        // The format of the sp6 file lands in london and the format of the pa2 file in cme. The
        // pa2 format is then passed to GetRec82 and GetRec2.
        SpanDataReader.GetRec0(c, File.ReadAllLines("data/sample.sp6")[0], out london);
        SpanDataReader.GetRec0(c, pa2[0], out cme);
        RSK_SPAN_REC82 rec82 = SpanDataReader.GetRec82(c, pa2[18], cme);
        Assert.Equal(new[] { "U2", "SP6" }, new[] { cme, london });
        Assert.Equal(new decimal[] { -2500, 1, 450000, 1 }, new[] { rec82.RISK_ARRAY[1], rec82.DELTA, rec82.PRICE, SpanDataReader.GetRec2(c, pa2[8], cme).PROD_CODE.Count });
    }

    [Fact]
    public void BothSampleFilesLoadScaledWithCurrencyPairsAndLookUps()
    {
        SpanInfoController ctrl = LoadSamples();
        SpanInfoFactory cme = ctrl.GetSpanInfoFactory("CME"), lif = ctrl.GetSpanInfoFactory("LIF");
        // The series key "NQ|F|202703||0" is built as SeriesKey builds it; EURHKD is the from-code
        // followed by the to-code.
        Assert.Equal(new decimal[] { 4000, 20000, 4000, 40, 2000, 10 }, new[] { cme.SeriesList["NQ|F|202703||0"].ScanRisk[2], cme.SeriesList["NQ|F|202703||0"].Price,
            cme.PriceScanList["NQ"], lif.SeriesList["RO|C|202703|202703|9500"].Price, lif.PriceScanList["R"], ctrl.AllCcyRateCache["EURHKD"].Rate });
        // An unknown combined-commodity code gives null here, while an unknown exchange in
        // GetSpanDataCommodity gives an empty result.
        Assert.Equal(new[] { "CME", "ESO", "ES", null }, new[] { ctrl.GetSpanExchCode("XCME"), ctrl.GetSpanProductCode("XCME", "ESC"),
            ctrl.GetSpanCombCommodCode("CME", "ESO"), ctrl.GetSpanCombCommodCode("CME", "ZZ") });
        Assert.Empty(ctrl.GetSpanDataCommodity("ZZ", "ES"));
        Assert.Equal(new[] { 2, 4, 6 }, new[] { ctrl.GetSpanDataScanRisk("CME", "ES").Count, ctrl.GetSpanDataCombinedCommodity("CME", "ES").Count, ctrl.GetSpanDataCommodity("CME", "ES").Count });
        // The check depends on the first exchange argument: the same CME/NQ pair is found under
        // CME but not under LIF.
        Assert.True(ctrl.IsExistedInterCommodSprdCr("CME", "CME", "NQ"));
        Assert.False(ctrl.IsExistedInterCommodSprdCr("LIF", "CME", "NQ"));
    }

    [Fact]
    public void SupportHelpers()
    {
        SpanInfoController ctrl = SpanInfoController.Instance;
        MemoryStream output = new MemoryStream();
        ctrl.StreamCopy(new MemoryStream(new byte[] { 3 }), output);
        // GetMaxDecimalValue of an empty array is expected to give 0; for {-5, 3} it gives 3.
        Assert.Equal(new[] { 0m, 3m, 3m }, new[] { ctrl.GetMaxDecimalValue(new decimal[0]), ctrl.GetMaxDecimalValue(new decimal[] { -5, 3 }), output.ToArray()[0] });
    }

    /// <summary>
    /// Two full reloads and one CME reload must still leave 4 RSK_SPAN_REC81 rows and 2
    /// RSK_SPAN_REC60 rows, so a reload is expected to replace a source's rows, not add to them.
    /// </summary>
    [Fact]
    public void ReloadingWritesEachRecordOnceAndAnUnknownSourceChangesNothing()
    {
        SpanInfoController ctrl = LoadSamples();
        ctrl.ReloadAllSpanFiles("tester");
        ctrl.ReloadAllSpanFiles("tester");
        ctrl.ReloadSpanFile("tester", "CME");
        // The appender is attached only after the valid reloads, so the check looks at events
        // logged from the ZZ call on.
        MemoryAppender log = new MemoryAppender();
        BasicConfigurator.Configure(log);
        ctrl.ReloadSpanFile("tester", "ZZ");
        EntityStore store = new EntityStore("SDRiskDataEntity");
        // With a null source id, Delete removes every row of that type's table and returns how
        // many it removed; this both counts the rows and empties the tables.
        Assert.Equal(new[] { 4, 2 }, new[] { store.Delete(typeof(RSK_SPAN_REC81), null), store.Delete(typeof(RSK_SPAN_REC60), null) });
        Assert.Contains(log.GetEvents(), e => e.RenderedMessage == "Unknown SPAN source ZZ");
    }

    /// <summary>
    /// Columns are split on ',' and cells on ';', so a cell may itself contain commas. The
    /// SCAN_RISK cell of sixteen comma-joined "-10" values stays as one string.
    /// </summary>
    static DataTable Table(String iColumns, params String[] iRows)
    {
        DataTable table = new DataTable();
        foreach (String column in iColumns.Split(','))
            table.Columns.Add(column);
        foreach (String row in iRows)
            table.Rows.Add(row.Split(';'));
        return table;
    }

    [Fact]
    public void DataTablesBuildTheCachesWithMultipliedValues()
    {
        SpanInfoController ctrl = SpanInfoController.Instance;
        ctrl.ClearAllSpanInfo();
        ctrl.FenmezoConstructSpanInfoData(Table("SPAN_SOURCE_ID,SPAN_EXCH_CODE,COMB_COMMOD_CODE,PRODUCT_ID,SPAN_PROD_CODE,CONTRACT_TYPE,CONTRACT_PERIOD,OPTION_PERIOD,"
            + "STRIKE,DELTA,PRICE,VALUE_FACTOR,PRICE_SCAN,SOM_RATE,SCAN_RISK", "HK;HKF;HSI;P1;HSI;F;202703;;0;1;20000;50;100;0;" + String.Join(",", Enumerable.Repeat("-10", 16))),
            new DataTable(), new DataTable(), 2);
        // Reference price 21000 for product P1 replaces the series price of 20000 and is not
        // scaled.
        ctrl.PelvodexConstructRefPrice(Table("PRODUCT_ID,REF_PRICE", "P1;21000"));
        // One HKD to CNY rate of 0.5 is expected to give a CNYHKD pair with the reciprocal rate, 1
        // / 0.5 = 2.
        ctrl.FenmezoConstructCCY(Table("FROM_CCY,TO_CCY,RATE", "HKD;CNY;0.5"));
        SpanInfoFactory factory = ctrl.GetSpanInfoFactory("HKF");
        SpanPositionData series = factory.SeriesList["HSI|F|202703||0"];
        Assert.Equal(new[] { -20m, 21000m, 200m, 2m }, new[] { series.ScanRisk[15], series.Price, factory.PriceScanList["HSI"], ctrl.AllCcyRateCache["CNYHKD"].Rate });
        Assert.True(ctrl.IsContainSPANItem("P1"));
        Assert.False(ctrl.IsContainSPANItem("P2"));
    }

    [Fact]
    public void ConsoleInfoAndWriteLogEventReachLogRaised()
    {
        List<String> texts = new List<String>();
        EventHandler handler = (s, e) => texts.Add(((LogRaisedEventArgs)e).Text);
        SDLConsoleLog.LogRaised += handler;
        // ConsoleInfo and WriteLogEvent are expected to raise LogRaised in call order, but
        // WriteInfo is not. The handler is removed afterwards so later logging does not reach this
        // list.
        Logger.ConsoleInfo("loaded");
        Logger.WriteInfo("file only");
        Logger.WriteLogEvent("event");
        SDLConsoleLog.LogRaised -= handler;
        Assert.Equal(new[] { "loaded", "event" }, texts);
    }

    static readonly AccountData Account = new AccountData { AccountId = "A1" };

    /// <summary>
    /// Loads the samples again on each call, so every container is built on a freshly loaded
    /// factory. Each position string is product|type|period|option period|strike|quantity;
    /// "ES|F|202703||0|1" is long one ES 202703 future. The empty option field splits to "", which
    /// matches the SeriesKey form. Delta, Price and ScanRisk are left at their defaults.
    /// </summary>
    static CombinedCommodityContainer Margin(String iExch, String iComb, params String[] iPositions)
    {
        SpanInfoFactory factory = LoadSamples().GetSpanInfoFactory(iExch);
        CombinedCommodityContainer container = new CombinedCommodityContainer { CombCommodity = factory.CombCommodList[iComb] };
        foreach (String[] f in Array.ConvertAll(iPositions, p => p.Split('|')))
            container.SpanPositionList.Add(new SpanPositionData { SpanProductCode = f[0], ContractType = f[1], ContractPeriod = f[2], OptionPeriod = f[3], Strike = decimal.Parse(f[4]), Qty = decimal.Parse(f[5]) });
        return new SPANRiskCalculator().CalculateSPANMargin(Account, factory, container, SpanInfoController.ScanRiskArrayNum);
    }

    [Fact]
    public void SpanRulesOfAPortfolioAcrossTwoCombinedCommodities()
    {
        // Four ES positions go in and three are expected back.
        CombinedCommodityContainer es = Margin("CME", "ES", "ES|F|202703||0|1", "ES|F|202706||0|-1", "ESO|C|202703|202703|4500|-1", "ES|F|209912||0|1"),
                                   nq = Margin("CME", "NQ", "NQ|F|202703||0|1"), london = Margin("LIF", "R", "RO|C|202703|202703|9500|-1");
        SPANRiskCalculator calculator = new SPANRiskCalculator();
        // Both containers are passed together; the test expects a credit of 750 on ES and 1000 on
        // NQ.
        calculator.CalculateInterCommodSpreadCredit(Account, new List<CombinedCommodityContainer> { es, nq });
        // The requirement for ES is computed with a factor of 1.5 after the credits have been set,
        // and is expected to be 4525.
        calculator.CalSpanRequirement(Account, es, SpanInfoController.ScanRiskArrayNum, 1.5);
        Assert.Equal(new[] { 3, 1950m, 100m, 50m, 250m, -2500m, 750m, 1000m, 4525m, 700m, 25m, 100m, -1000m }, new[] { es.SpanPositionList.Count, es.ScanRisk,
            es.IntraCommodSprdChrg, es.DeliveryChrg, es.ShortOptionMin, es.NetOptionValue, es.InterCommodSprdCredit, nq.InterCommodSprdCredit, es.SpanRequirement,
            london.ScanRisk, london.DeliveryChrg, london.ShortOptionMin, london.NetOptionValue });
    }
}
