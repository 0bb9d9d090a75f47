/*
 * Uploads three kinds of local records (goods-in entries, goods, and orders) to a server, each
 * batch sent as GZip-compressed JSON through SendJson. Each upload keeps its own checkpoint in a
 * Setting row looked up by key. The checkpoint is advanced only when the server reply contains
 * "success". Before sending, every batch is trimmed from the end until its compressed JSON fits in
 * 3900 characters. The new checkpoint is then the timestamp of the last record still in the list.
 * UploadGoods first sends newly added goods and flags them in the database, and it falls back to
 * goods updated since its checkpoint only when no new ones are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using qualevex.Service;
using qualevex.Model;
using NDolls.Core.Util;
using NDolls.Data;

namespace NShop.sale
{
    public class OrderTask
    {
        string lastTime;
        private SettingService ss = new SettingService();
        private OrderService os = new OrderService();
        private GoodsService gs = new GoodsService();

        /// <summary>
        /// 必须传入一个起始时间，上次上传成功的时间
        /// </summary>
        /// <param name="lastTime"></param>
        public OrderTask(string lastTime)
        {
            this.lastTime = lastTime;
        }

        public void UploadGoodsIn(int batchCount)
        {
            List<qualevex_Net_GoodsIn> orders = new List<qualevex_Net_GoodsIn>();
            // A missing checkpoint falls back to a fixed default start time. That new Setting is
            // only saved by AddorUpdate after a successful upload.
            Setting setItem = ss.GetSetting("LastTimeGoodsIn");
            if (setItem == null)
            {
                setItem = new Setting()
                {
                    SKey = "LastTimeGoodsIn",
                    SValue = "2012-12-12 12:12:12"
                };
            }
            orders = gs.GetGoodsInByDate(setItem.SValue, batchCount,1);
            if (orders.Count > 0)
            {
                string json = JsonUtil.ListToJson(orders);
                string zipjson = NShop.Funs.Encodetool.GZipCompressString(json);
                //如果压缩的一批项目大于3900则重新读取
                while (zipjson.Length > 3900 && orders.Count > 1)
                {
                    // Drops the last record and re-serializes. For example, a batch whose
                    // compressed JSON is 4200 characters shrinks one record at a time until it is
                    // 3900 or less. The loop stops at one record, so a single record is sent even
                    // when it is larger.
                    orders.RemoveAt(orders.Count - 1);
                    json = JsonUtil.ListToJson(orders);
                    zipjson = NShop.Funs.Encodetool.GZipCompressString(json);
                }
                // The count check always passes because the loop keeps at least one record.
                // SendJson returns "" on any exception, so a failed post leaves the checkpoint
                // unchanged.
                if (orders.Count > 0 && SendJson(zipjson, "datatrans/uploadstorage/upload", "rkxx").Contains("success"))
                {
                    setItem.SKey = "LastTimeGoodsIn";
                    // Stored to whole seconds, unlike the goods checkpoint, which keeps seven
                    // fractional digits.
                    setItem.SValue = orders[orders.Count - 1].CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    ss.AddorUpdate(setItem);
                }
                else
                {
                }
                //生意单据遍历结束
            }
        }

        public void UploadGoods(int batchCount)
        {
            //1.1 执行上传商品的第一次：依次上传刚刚添加到商品库中的商品
            List<qualevex_Net_Goods> orders = new List<qualevex_Net_Goods>();
            orders = gs.GetNetGoodsfirst(batchCount);
            if (orders.Count > 0)
            {
                string json = JsonUtil.ListToJson(orders);
                string zipjson = NShop.Funs.Encodetool.GZipCompressString(json);
                //如果压缩的一批项目大于3900则重新读取
                while (zipjson.Length > 3900 && orders.Count > 1)
                {
                    orders.RemoveAt(orders.Count - 1);
                    json = JsonUtil.ListToJson(orders);
                    zipjson = NShop.Funs.Encodetool.GZipCompressString(json);
                }
                //执行上传商品的第一次：依次上传刚刚添加到商品库中的商品
                if (orders.Count > 0 && SendJson(zipjson, "datatrans/uploadgoods/upload", "spxx").Contains("success"))
                {
                    //更新为已经上传（1）
                    for (int j = 0; j < orders.Count; j++)
                    {
                        // Flags each sent good with status 1 and a fixed update time. It matches
                        // on both id and barcode, with a null barcode compared as the empty
                        // string.
                        string strsql = "update qualevex_Goods set status=1,updatetime=datetime('2011-11-11 11:11:11') where id='" + SqlText(orders[j].ID.ToString()) + "' and ifnull(barcode,'')='" + SqlText(orders[j].BarCode) + "' ";
                        RepositoryBase<obrador_OrderDetail>.Excute(strsql);
                    }
                }
                else
                {

                }
            }
            else
            {
                //1.2 执行上传商品的第二次：依次上传状态更改的商品，执行到获取不到数据为止
                //获取读取批量商品的起始时间
                Setting setting = ss.GetSetting("LastTimeGoods");
                if (setting == null)
                {
                    setting = new Setting()
                    {
                        SKey = "LastTimeGoods",
                        SValue = "2012-12-12 12:12:12"
                    };
                }
                //orders在已经更新过的商品中，获取需要批量更新的商品
                orders = gs.GetNetGoodsUpdated(batchCount, setting.SValue);
                if (orders.Count > 0)
                {
                    string json = JsonUtil.ListToJson(orders);
                    string zipjson = NShop.Funs.Encodetool.GZipCompressString(json);
                    //如果压缩的一批项目大于3900则重新读取
                    while (zipjson.Length > 3900 && orders.Count > 1)
                    {
                        orders.RemoveAt(orders.Count - 1);
                        json = JsonUtil.ListToJson(orders);
                        zipjson = NShop.Funs.Encodetool.GZipCompressString(json);
                    }
                    if (orders.Count > 0 && SendJson(zipjson, "datatrans/uploadgoods/upload", "spxx").Contains("success"))
                    {

                        //更新上传的起始时间，本次上传的指定时间
                        setting.SKey = "LastTimeGoods";
                        // Seven fractional digits keep the checkpoint from rounding down to the
                        // second between records updated within the same second.
                        setting.SValue = orders[orders.Count - 1].UpdateTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
                        ss.AddorUpdate(setting);
                    }
                    else
                    {
                    }
                    //生意单据遍历结束
                }
            }
        }

        public void UploadOrders(int batchCount)
        {
            List<qualevex_Net_Order> orders = new List<qualevex_Net_Order>();
            // The order checkpoint is handled the same way as the goods-in one: default start time
            // when missing, saved only on success.
            Setting setItem = ss.GetSetting("LastTime");
            if (setItem == null)
            {
                setItem = new Setting()
                {
                    SKey = "LastTime",
                    SValue = "2012-12-12 12:12:12"
                };
            }
            orders = os.GetOrdersByDate(setItem.SValue, batchCount,1);
            if (orders.Count > 0)
            {
                string json = JsonUtil.ListToJson(orders);
                string zipjson = NShop.Funs.Encodetool.GZipCompressString(json);
                //如果压缩的一批项目大于3900则重新读取
                while (zipjson.Length > 3900 && orders.Count > 1)
                {
                    orders.RemoveAt(orders.Count - 1);
                    json = JsonUtil.ListToJson(orders);
                    zipjson = NShop.Funs.Encodetool.GZipCompressString(json);
                }
                if (orders.Count > 0 && SendJson(zipjson, "datatrans/uploadorder/upload", "ddxx").Contains("success"))
                {
                        //如果上传成功，那么更新本地标记数据
                        setItem.SKey = "LastTime";
                        // The last order kept after trimming sets the new start point, not the
                        // last one first read.
                        setItem.SValue = orders[orders.Count - 1].CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        ss.AddorUpdate(setItem);
                }
                else
                {
                }
                //生意单据遍历结束
            }
        }

        /// <summary>
        /// Posts the payload under the uptype field name along with user type and account. The md5
        /// field is the 32-character MD5 of zipjson, encrypted with the first 24 characters of
        /// EncodePaswd. Returns the trimmed response body, or "" if anything throws.
        /// </summary>
        private string SendJson(string zipjson, string urlpart, string uptype)
        {
            //服务器接口URL
            string apiUrl = qualevex.Param.Server.ServerURL + urlpart;
            Dictionary<string, string> dicPara = new Dictionary<string, string>();
            dicPara.Add(uptype, zipjson);
            dicPara.Add("md5", NShop.Funs.Encodetool.DES3Encrypt(NShop.Funs.Encodetool.Md5_32(zipjson), NShop.Funs.Constant.EncodePaswd.Substring(0, 24)));
            dicPara.Add("usertype", NShop.Funs.Constant.UserType);
            dicPara.Add("useraccount", NShop.Funs.Constant.UserAccount);
            try
            {
                System.Net.HttpWebResponse result =
                HttpWebResponseUtility.CreatePostHttpResponse(apiUrl, dicPara, 10000, null, Encoding.GetEncoding("GBK"), null);
                return HttpWebResponseUtility.getResponseString(result).Trim();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Turns null into the empty string and doubles single quotes so the value can sit inside a
        /// quoted SQL literal, e.g. a'b becomes a''b.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
