namespace Common
{
    /// <summary>
    /// 缓存键名
    /// </summary>
    public class CacheKey
    {
        /// <summary>
        /// 站点配置（model.basic_order）
        /// </summary>
        public const string order_config = "order_config";
    }
}
