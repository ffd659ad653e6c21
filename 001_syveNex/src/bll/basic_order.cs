/*
 * Serves the order configuration from the cache: loadConfig reads the entry under
 * CacheKey.order_config and, on a miss, loads it from the data layer, stores it and reads it back.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Common;

namespace bll
{
    public class basic_order
    {
        DataAccess.basic_order dbll;
        public basic_order()
        {
            dbll = new DataAccess.basic_order();
        }


        /// <summary>
        /// 获得配置信息
        /// </summary>
        /// <returns></returns>
        public model.basic_order loadConfig()
        {
            model.basic_order model = null;
            model = CacheHelper.Get<model.basic_order>(CacheKey.order_config);
            if (model == null)
            {
                CacheHelper.Insert(CacheKey.order_config, dbll.loadConfig());
                // Returns whatever the cache now holds rather than the freshly loaded value.
                model = CacheHelper.Get<model.basic_order>(CacheKey.order_config);
            }
            return model;

        }
    }
}
