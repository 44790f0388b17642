/*
 * Defines the XML-serialized settings tree: the API connection, the terminal identity and one
 * section per attached device. Load reads it from config.xml in the application base directory
 * into GlobalSettings.Config, and Save writes that object back out. Because other code reads
 * GlobalSettings.Config, Load must run before it. Leaf settings are XML attributes, while each
 * section is a child element of the root.
 */
using System.IO;
using System.Xml.Serialization;
using Zensaro.Kiosk.Utils;

namespace Zensaro.Kiosk.Config
{
	public class ApiConfig
	{
		[XmlAttribute]
		public bool Prod { get; set; }

		/// <summary>
		/// When set (for example "http://127.0.0.1:5080"), it takes the place of the cloud's
		/// addresses in Url, SocketUrl and KioskUrl.
		/// </summary>
		[XmlAttribute]
		public string Host { get; set; }

		/// <summary>
		/// A non-empty Host wins over Prod, so Url, SocketUrl and KioskUrl all collapse to the same
		/// value. Otherwise Prod picks between the production and staging address.
		/// </summary>
		public string Url
		{
			get
			{
				if (!string.IsNullOrEmpty(Host))
				{
					return Host;
				}
				if (!Prod)
				{
					return "https://stage-api.kioskcloud.example";
				}
				return "https://api.kioskcloud.example";
			}
		}

		/// <summary>
		/// Applies the same choice as Url with its own address pair. Having only a getter, it is
		/// neither written to nor read from the XML.
		/// </summary>
		public string SocketUrl
		{
			get
			{
				if (!string.IsNullOrEmpty(Host))
				{
					return Host;
				}
				if (!Prod)
				{
					return "https://stage-socket.kioskcloud.example";
				}
				return "https://socket.kioskcloud.example";
			}
		}

		public string KioskUrl
		{
			get
			{
				if (!string.IsNullOrEmpty(Host))
				{
					return Host;
				}
				if (!Prod)
				{
					return "https://stage-app.kioskcloud.example";
				}
				return "https://app.kioskcloud.example";
			}
		}

		[XmlAttribute]
		public string UserName { get; set; }

		[XmlAttribute]
		public string Password { get; set; }

		[XmlAttribute]
		public string ClientName { get; set; }

		[XmlAttribute]
		public int ClientId { get; set; }
	}
	public class HbConfig
	{
		public ApiConfig Api { get; set; }

		public TerminalConfig Terminal { get; set; }

		public HuginConfig Hugin { get; set; }

		public InposConfig InPos { get; set; }

		public IngenicoConfig Ingenico { get; set; }

		public PavoConfig Pavo { get; set; }

		public ScaleConfig Scale { get; set; }

		public PrinterConfig Printer { get; set; }

		/// <summary>
		/// Gives every section a default instance so none is null when config.xml is absent. An Api
		/// element read from the file without a Prod attribute yields Prod false, since ApiConfig's
		/// own constructor leaves it unset.
		/// </summary>
		public HbConfig()
		{
			Api = new ApiConfig
			{
				Prod = true
			};
			Terminal = new TerminalConfig();
			Hugin = new HuginConfig();
			InPos = new InposConfig();
			Ingenico = new IngenicoConfig();
			Pavo = new PavoConfig();
			Scale = new ScaleConfig();
			Printer = new PrinterConfig();
		}
	}
	public class HuginConfig
	{
		[XmlAttribute]
		public bool Enabled { get; set; }

		[XmlAttribute]
		public string SerialNo { get; set; }

		[XmlAttribute]
		public string IpAdress { get; set; }

		[XmlAttribute]
		public int Port { get; set; }

		/// <summary>
		/// The default port applies to a fresh instance and to an element read without a Port
		/// attribute; the other device sections follow the same pattern.
		/// </summary>
		public HuginConfig()
		{
			Port = 4444;
		}
	}
	public class IngenicoConfig
	{
		[XmlAttribute]
		public bool Enabled { get; set; }

		[XmlAttribute]
		public string Password { get; set; }

		[XmlAttribute]
		public string IpAdress { get; set; }

		[XmlAttribute]
		public int Port { get; set; }

		public IngenicoConfig()
		{
			Port = 7500;
		}
	}
	public class InposConfig
	{
		[XmlAttribute]
		public bool Enabled { get; set; }

		[XmlAttribute]
		public string SerialNo { get; set; }

		[XmlAttribute]
		public string IpAdress { get; set; }

		[XmlAttribute]
		public int Port { get; set; }

		public InposConfig()
		{
			Port = 59000;
		}
	}
	public class PavoConfig
	{
		[XmlAttribute]
		public bool Enabled { get; set; }

		[XmlAttribute]
		public string SerialNo { get; set; }

		[XmlAttribute]
		public string IpAdress { get; set; }

		[XmlAttribute]
		public int Port { get; set; }

		public PavoConfig()
		{
			Port = 4567;
		}
	}
	public class PrinterConfig
	{
		[XmlAttribute]
		public bool Enabled { get; set; }

		[XmlAttribute]
		public string PrinterName { get; set; }
	}
	public class ScaleConfig
	{
		[XmlAttribute]
		public bool Enabled { get; set; }

		[XmlAttribute]
		public string Comport { get; set; }
	}
	public class TerminalConfig
	{
		[XmlAttribute]
		public string Id { get; set; }

		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string WorkId { get; set; }

		[XmlAttribute]
		public string WorkType { get; set; }

		[XmlAttribute]
		public bool KioskEnabled { get; set; }

		[XmlAttribute]
		public bool KioskFullScreen { get; set; }

		[XmlAttribute]
		public string AppInstanceId { get; set; }
	}
	public class ConfigProvider
	{
		/// <summary>
		/// Resolved against the application base directory, not the current working directory.
		/// </summary>
		private static string FilePath => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "config.xml");

		private static string GmpPath => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "gmp.xml");

		private static string GmpExamplePath => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "gmp_example.xml");

		public static void Load()
		{
			// Seeds gmp.xml from the example copy once. An existing gmp.xml is never overwritten,
			// and nothing happens when neither file exists.
			if (!File.Exists(GmpPath) && File.Exists(GmpExamplePath))
			{
				File.Copy(GmpExamplePath, GmpPath);
			}
			// A missing config.xml yields defaults in memory only; the file is created only when
			// Save runs.
			if (File.Exists(FilePath))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(HbConfig));
				HbConfig config;
				using (StreamReader streamReader = new StreamReader(FilePath))
					config = (HbConfig)xmlSerializer.Deserialize(streamReader);
				GlobalSettings.Config = config;
			}
			else
			{
				GlobalSettings.Config = new HbConfig();
			}
		}

		public static void Save()
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(HbConfig));
			// Creates or truncates config.xml and writes the full current tree, replacing whatever
			// the file held.
			StreamWriter streamWriter = new StreamWriter(FilePath);
			xmlSerializer.Serialize(streamWriter, GlobalSettings.Config);
			streamWriter.Close();
			streamWriter.Dispose();
		}
	}
}
