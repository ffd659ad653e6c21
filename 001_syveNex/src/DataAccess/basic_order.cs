/*
 * Loads the order settings by resolving the "orderjson" path and deserializing that file into a
 * model.basic_order.
 */
namespace DataAccess
{
    using System.Web.Configuration;
    using System.Data.SqlClient;
    using Common;
    using model;

    /// <summary>
    /// 菜单数据访问类:介绍
    /// </summary>
    public class basic_order
    {
        #region  成员方法
        /// <summary>
        /// 加载外部配置
        /// </summary>
        /// <returns></returns>
        public model.basic_order loadConfig()
        { 
            // If Loadjson yields null, the cast passes null on to the caller.
            return (model.basic_order)SerializationHelper.Loadjson(Utils.GetMapPath("orderjson")); 
        }
        #endregion  成员方法
    }
}
