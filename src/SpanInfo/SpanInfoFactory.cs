/*
 * Holds every parsed SPAN lookup for one SPAN exchange code, keyed by strings. Only the code is
 * set by the constructor; each collection starts empty and is filled from outside.
 */
using System;
using System.Collections.Generic;
using lib.span.DataEntity;

namespace lib.span.SpanInfo
{
    public class SpanInfoFactory
    {
        public String SpanExchCode;
        public SortedDictionary<String, CombinedCommodityData> CombCommodList = new SortedDictionary<String, CombinedCommodityData>(),
                                                               ProductList = new SortedDictionary<String, CombinedCommodityData>();
        public Dictionary<String, decimal> PriceScanList = new Dictionary<String, decimal>(), ValueFactorList = new Dictionary<String, decimal>();
        /// <summary>
        /// Keyed in the SpanPositionData.SeriesKey form, such as "NQ|F|202703||0" as the tests read
        /// it.
        /// </summary>
        public Dictionary<String, SpanPositionData> SeriesList = new Dictionary<String, SpanPositionData>();
        /// <summary>
        /// The values are List&lt;Object&gt;, so records of different classes can share one list.
        /// </summary>
        public Dictionary<String, List<Object>> RecordList = new Dictionary<String, List<Object>>(), CombRecordList = new Dictionary<String, List<Object>>();

        public SpanInfoFactory(String iSpanExchCode)
        {
            SpanExchCode = iSpanExchCode;
        }
    }
}
