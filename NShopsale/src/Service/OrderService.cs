using System.Collections.Generic;
using NDolls.Data;
using qualevex.Model;

namespace qualevex.Service
{
    public class OrderService
    {
        /// <summary>
        /// Orders created after lastTime (compared as text), oldest first; pageIndex 1 is the first
        /// batchCount rows.
        /// </summary>
        public List<qualevex_Net_Order> GetOrdersByDate(string lastTime, int batchCount, int pageIndex)
        {
            return RepositoryBase<qualevex_Net_Order>.QueryList("select * from qualevex_order where CreateTime > @p0 order by CreateTime limit @p1 offset @p2", lastTime, batchCount, (pageIndex - 1) * batchCount);
        }
    }
}
