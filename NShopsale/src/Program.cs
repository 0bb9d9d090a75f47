using System;

namespace NShop.sale
{
    public class Program
    {
        /// <summary>
        /// Credits member points and runs the three uploads once; the first argument is the batch count.
        /// </summary>
        public static void Main(string[] args)
        {
            int batchCount = args.Length > 0 ? Convert.ToInt32(args[0]) : 50;
            new chgorder().chgmemberscore();
            OrderTask task = new OrderTask("2012-12-12 12:12:12");
            task.UploadGoodsIn(batchCount);
            task.UploadGoods(batchCount);
            task.UploadOrders(batchCount);
        }
    }
}
