using System.Collections.Generic;
using NDolls.Data;
using qualevex.Model;

namespace qualevex.Service
{
    public class GoodsService
    {
        /// <summary>
        /// Stock-in records created after lastTime (compared as text), oldest first; pageIndex 1 is
        /// the first batchCount rows.
        /// </summary>
        public List<qualevex_Net_GoodsIn> GetGoodsInByDate(string lastTime, int batchCount, int pageIndex)
        {
            return RepositoryBase<qualevex_Net_GoodsIn>.QueryList("select * from qualevex_GoodsIn where CreateTime > @p0 order by CreateTime limit @p1 offset @p2", lastTime, batchCount, (pageIndex - 1) * batchCount);
        }

        /// <summary>
        /// Goods not uploaded yet (Status 0).
        /// </summary>
        public List<qualevex_Net_Goods> GetNetGoodsfirst(int batchCount)
        {
            return RepositoryBase<qualevex_Net_Goods>.QueryList("select * from qualevex_Goods where Status=0 order by ID limit @p0", batchCount);
        }

        /// <summary>
        /// Goods changed after lastTime (compared as text), oldest first.
        /// </summary>
        public List<qualevex_Net_Goods> GetNetGoodsUpdated(int batchCount, string lastTime)
        {
            return RepositoryBase<qualevex_Net_Goods>.QueryList("select * from qualevex_Goods where UpdateTime > @p0 order by UpdateTime limit @p1", lastTime, batchCount);
        }
    }
}
