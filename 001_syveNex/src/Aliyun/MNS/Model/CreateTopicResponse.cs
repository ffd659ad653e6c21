/*
 * Carries the topic URL returned by a create-topic call as a WebServiceResponse, with a check for
 * whether that URL has been set.
 */
namespace Aliyun.MNS.Model
{
    using Aliyun.MNS.Runtime;

    public class CreateTopicResponse : WebServiceResponse
    {
        private string topicUrl;

        public string TopicUrl
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string result = topicUrl;
                return result;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Assigning null here makes IsSetTopicUrl report false again.
                topicUrl = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsSetTopicUrl()
        {
            // Only null counts as unset, so an empty string still returns true.
            bool result = !(topicUrl == null);
            return result;
        }
    }
}
