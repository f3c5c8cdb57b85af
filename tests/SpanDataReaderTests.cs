using System;
using System.IO;
using System.Linq;
using lib.span.DataEntity;
using lib.span.SpanInfo;
using Xunit;

public class SpanDataReaderTests
{
    static readonly RSK_SPAN_CTRL Ctrl = new RSK_SPAN_CTRL { SPAN_SOURCE_ID = "CME" };
    static readonly String[] Pa2 = File.ReadAllLines("data/sample.pa2"), Sp6 = File.ReadAllLines("data/sample.sp6");

    [Fact]
    public void GetRec0HandsOutTheFormatOfBothFiles()
    {
        String format;
        RSK_SPAN_REC0 rec = SpanDataReader.GetRec0(Ctrl, Pa2[0], out format);
        Assert.Equal(new[] { "U2", "CME", "20261211", "CME" }, new[] { format, rec.EXCH_COMPLEX, rec.BUSINESS_DATE, rec.SPAN_SOURCE_ID });
        Assert.Equal("20261211", SpanDataReader.GetRec0(Ctrl, Sp6[0], out format).BUSINESS_DATE);
        Assert.Equal("SP6", format);
    }

    [Fact]
    public void RiskArrayRecordsApplySignsAndImpliedDecimals()
    {
        RSK_SPAN_REC81 rec81 = SpanDataReader.GetRec81(Ctrl, Pa2[22], "U2");
        RSK_SPAN_REC82 rec82 = SpanDataReader.GetRec82(Ctrl, Pa2[23], "U2");
        Assert.Equal(new[] { "ESO", "C", "202703", "202703" }, new[] { rec82.PROD_CODE, rec82.PUT_CALL, rec82.FUT_PERIOD, rec82.OPT_PERIOD });
        Assert.Equal(new decimal[] { 400, -600, 800, -1200, 1200, -1800, 0, 0, 0 }, rec81.RISK_ARRAY);
        Assert.Equal(new decimal[] { 4500, 7, 0.5m, 5000 }, new[] { rec82.STRIKE, rec82.RISK_ARRAY.Count, rec82.DELTA, rec82.PRICE });

        RSK_SPAN_REC60 rec60 = SpanDataReader.GetRec60(Ctrl, Sp6[13], "SP6");
        Assert.Equal(new decimal[] { 9500, 4000, 0.5m, 16, 500, -700 }, new[] { rec60.STRIKE, rec60.PRICE, rec60.DELTA, rec60.RISK_ARRAY.Count, rec60.RISK_ARRAY[0], rec60.RISK_ARRAY[1] });
        Assert.Equal("C", rec60.PUT_CALL);
    }

    [Fact]
    public void RepeatedGroupsEndAtTheFirstBlankOne()
    {
        RSK_SPAN_REC2 rec2 = SpanDataReader.GetRec2(Ctrl, Pa2[8], "U2");
        Assert.Equal(new[] { "NQ" }, rec2.PROD_CODE);
        Assert.Equal(new decimal[] { 1 }, rec2.RISK_DEC_LOC);
        RSK_SPAN_REC6 rec6 = SpanDataReader.GetRec6(Ctrl, Pa2[17], "U2");
        Assert.Equal(new[] { "ES", "NQ" }, rec6.LegCombCommod);
        Assert.Equal(new decimal[] { 1, -1 }, rec6.LegDeltaRatio);
        Assert.Equal(0.5m, rec6.CreditRate);
        RSK_SPAN_REC31 rec31 = SpanDataReader.GetRec31(Ctrl, Sp6[5], "SP6");
        Assert.Equal(new[] { "202703", "202705", "202706", "202712" }, rec31.MONTH_TIERS.SelectMany(t => new[] { t.StartPeriod, t.EndPeriod }));
    }
}
