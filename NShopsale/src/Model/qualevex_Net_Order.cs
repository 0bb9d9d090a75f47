using System;

namespace qualevex.Model
{
    /// <summary>
    /// An order as uploaded: the columns of qualevex_order.
    /// </summary>
    public class qualevex_Net_Order
    {
        public int ID { get; set; }
        public string FlowNo { get; set; }
        public string MemberNo { get; set; }
        public decimal ReceivablePrice { get; set; }
        public int Scores { get; set; }
        public int Status { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
