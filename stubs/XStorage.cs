// Stand-in for cloud object storage (Aliyun OSS and Tencent COS, Welnonex.XServer.XStorage.*): no network.
// Files are written on this machine under <WLN_STORAGE_ROOT, default "storage">/<provider>/<bucket>/<path>.
using System;

namespace Welnonex.XServer
{
    public static class XStorage
    {
        public abstract class Bucket
        {
            private readonly string provider;
            private readonly string bucket;
            private readonly string domain;
            private readonly string accessKeyId;
            private readonly string accessSecret;

            protected Bucket(string provider, string bucket, string domain, string accessKeyId, string accessSecret)
            {
                this.provider = provider;
                this.bucket = bucket;
                this.domain = domain;
                this.accessKeyId = accessKeyId;
                this.accessSecret = accessSecret;
            }

            /// <summary>
            /// 参数齐全才可用
            /// </summary>
            public bool isUsing
            {
                get
                {
                    return !string.IsNullOrEmpty(bucket) && !string.IsNullOrEmpty(domain) && !string.IsNullOrEmpty(accessKeyId) && !string.IsNullOrEmpty(accessSecret);
                }
            }

            /// <summary>
            /// 写文件，成功时 message 为空
            /// </summary>
            public bool writeFile(string path, byte[] data, out string message)
            {
                try
                {
                    var root = Welnonex.Config.GetConfigs("WLN_STORAGE_ROOT", "storage");
                    var rel = path.TrimStart('/');
                    var file = System.IO.Path.IsPathRooted(root) ? System.IO.Path.Combine(root, provider, bucket, rel) : Welnonex.IO.PathTool.Map(root, provider, bucket, rel);
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                    System.IO.File.WriteAllBytes(file, data);
                    message = "";
                    return true;
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    return false;
                }
            }
        }

        public class Aliyun : Bucket
        {
            public Aliyun(string bucket, string domain, string accessKeyId, string accessSecret) : base("aliyun", bucket, domain, accessKeyId, accessSecret)
            {
            }
        }

        public class QCloud : Bucket
        {
            public QCloud(string bucket, string domain, string accessKeyId, string accessSecret) : base("qcloud", bucket, domain, accessKeyId, accessSecret)
            {
            }
        }
    }
}
