using System;

namespace qualevex.Model
{
    /// <summary>
    /// A product as uploaded: the columns of qualevex_Goods.
    /// </summary>
    public class qualevex_Net_Goods
    {
        public int ID { get; set; }
        public string BarCode { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public int Status { get; set; }
        public DateTime UpdateTime { get; set; }
    }
}
