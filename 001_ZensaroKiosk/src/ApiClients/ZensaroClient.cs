/*
 * Calls the cloud API by first exchanging a user name and password for a token, then sending that
 * token as a bearer header to list terminals and update a terminal's settings. GetToken stores the
 * token through GlobalSettings and the other calls read it back from there, so they rely on it
 * being available. Failures throw exceptions instead of returning an error flag.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Zensaro.Kiosk.ApiClients.ZensaroModels;
using Zensaro.Kiosk.Utils;
using Newtonsoft.Json;

namespace Zensaro.Kiosk.ApiClients
{
	public class ZensaroClient
	{
		/// <summary>
		/// These fields are static, so every instance shares the credentials and url, and the last
		/// constructor to run sets them for all instances.
		/// </summary>
		private static string _userName;

		private static string _password;

		private static string _url;

		public ZensaroClient(string url, string userName, string password)
		{
			_userName = userName;
			_password = password;
			_url = url;
		}

		/// <summary>
		/// Sets only the url. The credentials stay as an earlier instance left them, or null if
		/// none set them, in which case GetToken throws.
		/// </summary>
		public ZensaroClient(string url)
		{
			_url = url;
		}

		public async Task<ZensaroTokenModel> GetToken()
		{
			using HttpClient client = new HttpClient();
			if (string.IsNullOrEmpty(_userName) || string.IsNullOrEmpty(_password))
			{
				throw new Exception("Giriş bilgileri eksik. Lütfen kullanıcı adı ve parola sağlayın.");
			}
			// The password goes into the JSON body as Base64 of its UTF-8 bytes.
			string encodedPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(_password));
			StringContent content = new StringContent(JsonConvert.SerializeObject(new
			{
				username = _userName,
				password = encodedPassword
			}), Encoding.UTF8, "application/json");
			HttpResponseMessage response = await client.PostAsync(_url + "/api/token", content);
			if (response.IsSuccessStatusCode)
			{
				ZensaroTokenModel tokenModel = JsonConvert.DeserializeObject<ZensaroTokenModel>(await response.Content.ReadAsStringAsync());
				// Stored globally so GetTerminals and UpdateTerminalSettings can send it as their
				// bearer token.
				GlobalSettings.SetToken(tokenModel);
				return tokenModel;
			}
			throw new Exception("Token alınamadı. Hata kodu: " + response.StatusCode);
		}

		public async Task<ZensaroTerminalModel> GetTerminals()
		{
			using HttpClient client = new HttpClient();
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await GlobalSettings.GetTokenAsync());
			// Posts with no request body.
			HttpResponseMessage response = await client.PostAsync(_url + "/api/client/terminals/selectlist-exe", null);
			if (response.IsSuccessStatusCode)
			{
				return JsonConvert.DeserializeObject<ZensaroTerminalModel>(await response.Content.ReadAsStringAsync());
			}
			throw new Exception("Terminaller getirilemedi. Hata kodu: " + response.StatusCode);
		}

		public async Task<ZensaroApiResultModel> UpdateTerminalSettings(string terminalId, ZensaroTerminalUpdate updateModel)
		{
			using HttpClient client = new HttpClient();
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await GlobalSettings.GetTokenAsync());
			StringContent content = new StringContent(JsonConvert.SerializeObject(updateModel), Encoding.UTF8, "application/json");
			HttpResponseMessage response = await client.PostAsync(_url + "/api/client/terminals/edit-settings/" + terminalId, content);
			// A 400 response is still parsed as a result model so its Err text can be surfaced. A
			// Result of -1 becomes an exception, any other Result is returned, and every other
			// status throws with its code.
			if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.BadRequest)
			{
				ZensaroApiResultModel resultModel = JsonConvert.DeserializeObject<ZensaroApiResultModel>(await response.Content.ReadAsStringAsync());
				if (resultModel.Result == -1)
				{
					throw new Exception("Terminal API Hatası: " + resultModel.Err);
				}
				return resultModel;
			}
			throw new Exception("Terminal ayarları güncellenemedi. Hata kodu: " + response.StatusCode);
		}
	}
}
