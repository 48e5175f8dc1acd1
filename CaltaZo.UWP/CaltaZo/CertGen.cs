/*
 * Lazily creates one IceLink certificate and caches it in static state shared across the process,
 * with every read and reset of the cache done under one lock. Init forces creation and logs any
 * failure instead of throwing. GenerateNewCertificate clears the cache and rebuilds it on a
 * thread-pool task, while Clean only clears it, so the next read of Certificate generates a new
 * one.
 */
using FM.IceLink;
using System;
using System.Threading.Tasks;

namespace CaltaZo
{
    public class CertGen
    {
        private static Certificate m_certificate = null;
        private static object m_SyncVar = new object();
        private CertGen()
        {
        }
        public static Certificate Certificate
        {
            get
            {
                lock (m_SyncVar)
                {
                    if (m_certificate == null)
                    {
                        // Generation runs inside the lock, so concurrent first readers block and
                        // all receive the same instance.
                        m_certificate = Certificate.GenerateCertificate();
                    }
                    return m_certificate;
                }
            }
        }
        public static void Init()
        {
            try
            {
                CommonHelper.Instance.Logger.LogMessage("CertGen.Init()", "Initializing IceLink certificate", LogType.Info);
                // Reading the property is what triggers generation; the value itself is discarded.
                var cert = Certificate;
            }
            catch (Exception e)
            {
                CommonHelper.Instance.Logger.LogException(e, "CertGen.Init()", "Could not initialize certificate for use");
            }
        }
        private static async void GenerateNewCertificate()
        {
            CommonHelper.Instance.Logger.LogMessage("CertGen.GenerateNewCertificate()", "Starting...", LogType.Debug);
            lock (m_SyncVar)
            {
                // Clearing first makes Init generate a fresh certificate instead of returning the
                // cached one.
                m_certificate = null;
            }
            await Task.Run(() => Init());
            CommonHelper.Instance.Logger.LogMessage("CertGen.GenerateNewCertificate()", "Done", LogType.Debug);

        }
        public static void Clean()
        {
            lock (m_SyncVar)
            {
                m_certificate = null;
            }
        }
    }
}
