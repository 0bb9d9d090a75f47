using System;

namespace qualevex.Model
{
    /// <summary>
    /// A stock-in record as uploaded: the columns of qualevex_GoodsIn.
    /// </summary>
    public class qualevex_Net_GoodsIn
    {
        public int ID { get; set; }
        public string BarCode { get; set; }
        public int Quantity { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
