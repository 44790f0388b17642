/*
 * Plain data shapes for the Zensaro API: a result code with error text, a terminal list, a
 * terminal update with device flags, and a token with its expiry and role flags.
 */
using System;
using System.Collections.Generic;

namespace Zensaro.Kiosk.ApiClients.ZensaroModels
{
	public class ZensaroApiResultModel
	{
		public int Result { get; set; }
		public string Err { get; set; }
	}

	public class ZensaroTerminalModel
	{
		public List<ZensaroTerminalData> Items { get; set; }
	}

	public class ZensaroTerminalData
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string AppInstanceId { get; set; }
	}

	public class ZensaroTerminalUpdate
	{
		public string AppInstanceId { get; set; }
		public OkcType OkcType { get; set; }
		public bool HasScale { get; set; }
		public bool HasPrinter { get; set; }
	}

	/// <summary>
	/// Explicit values fix each number. They differ from the string codes in Consts: PAVO is 1
	/// here, while Pavo there is "2".
	/// </summary>
	public enum OkcType
	{
		NONE = 0,
		PAVO = 1,
		HUGIN = 2,
		INGENICO = 3,
		INPOS = 4,
	}

	public class ZensaroTokenModel
	{
		public string Token { get; set; }
		public int ClientId { get; set; }
		public string ClientName { get; set; }
		public DateTime Expires { get; set; }
		public bool IsUser { get; set; }
		public bool IsAdviser { get; set; }
		public bool IsBranchman { get; set; }
		public bool Installed { get; set; }
	}
}
