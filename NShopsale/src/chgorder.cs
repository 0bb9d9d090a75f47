/*
 * Credits member points for orders that have status 0 and a member number. For each such order it
 * adds the floor of ReceivablePrice to the member's Scores. Only when that update changed a row
 * does it set the order's status to 1 and record the score, so later runs, which select status 0
 * only, skip it.
 */
using System;
using System.Linq;
using qualevex.Model;
using NShop.Funs;
using NDolls.Data;
using NDolls.Data.Entity;
using System.Data;
using System.Windows.Forms;
namespace NShop.sale
{
    public class chgorder
    {

        /// <summary>
        /// 按照订单的应收款，对会员的积分增加相应的积分
        /// </summary>
        public void chgmemberscore()
        {
            string strsql = "select * from qualevex_order where status=0 and memberno!='' ";
            DataTable returndt = NDolls.Data.RepositoryBase<EntityBase>.Query(strsql);
            for(int i=0;i<returndt.Rows.Count;i++)
            {
                // For example, 123.75 gives 123 points.
                double score = Math.Floor(Convert.ToDouble(returndt.Rows[i]["ReceivablePrice"]));
                //更新会员资料，提升积分
                 strsql = "update qualevex_Member set Scores=Scores+" + score + " where MemberNo='" + SqlText(returndt.Rows[i]["MemberNo"]) + "'";
                 int ret = NDolls.Data.RepositoryBase<obrador_OrderDetail>.Excute(strsql);
                 // With no matching member, ret is 0 and the order stays at status 0, so it is
                 // retried on the next run.
                 if (ret > 0)
                 {
                     //更新订单完成状态，每次积分的更改只能进行一次
                     strsql = "update qualevex_order set Status=1,Scores=" + score + " where ID='" + SqlText(returndt.Rows[i]["ID"]) + "' and MemberNo='" + SqlText(returndt.Rows[i]["MemberNo"]) + "' and ifnull(FlowNo,'')='" + SqlText(returndt.Rows[i]["FlowNo"]) + "'";
                     NDolls.Data.RepositoryBase<obrador_OrderDetail>.Excute(strsql);
                 }
            }
        }

        /// <summary>
        /// Convert.ToString gives "" for null or DBNull, which matches the ifnull(FlowNo,'')
        /// comparison.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
