using System;
using System.Threading.Tasks;
using FM.IceLink;

namespace CaltaZo
{
	public class CertGen
	{
		#region Variables
		private static Certificate m_certificate = null;
		private static object m_SyncVar = new object(); //for accessing m_certificate threadsafe
		#endregion

		#region Properties
		public static Certificate Certificate
		{
			get
			{
				lock (m_SyncVar)
				{
					// Generation runs inside the lock, so concurrent first callers wait and share
					// one certificate instead of each generating their own.
					if (m_certificate == null)
					{
						m_certificate = Certificate.GenerateCertificate();
					}

					return m_certificate;
				}
			}
		}
		#endregion

		#region Initialize
		private CertGen()
		{
		}

		/// <summary>
		/// Generates the certificate ahead of time if it does not exist yet.
		/// </summary>
		public static void Init()
		{
			try
			{
				CommonHelper.Instance.Logger.LogMessage("CertGen.Init()", "Initializing IceLink certificate", LogType.Info);

				// Reading the property forces generation now; if it throws, the field stays null
				// and the next getter call retries.
				var cert = Certificate;
			}
			catch (Exception ex)
			{
				//Log
				CommonHelper.Instance.Logger.LogException(ex, "CertGen.Init()", "Could not initialize certificate for use");
			}
		}

		private static async void GenerateNewCertificate()
		{
            //Log
            CommonHelper.Instance.Logger.LogMessage("CertGen.GenerateNewCertificate()", "Starting...", LogType.Debug);

			//Don't allow any uses of _certificate while we're generating a new one
			lock (m_SyncVar)
			{
				//This will cause a new cert to be generated when the getter is invoked
				m_certificate = null;
			}

            //This will cause the Certificate getter to generate a new certificate
            await Task.Run(() => Init());

			//Log
			CommonHelper.Instance.Logger.LogMessage("CertGen.GenerateNewCertificate()", "Done", LogType.Debug);
		}

		public static void Clean()
		{
			lock (m_SyncVar)
			{
				// The next read of Certificate generates a fresh one.
				m_certificate = null;
			}
		}
		#endregion
	}
}
