/*
 * Talks to a service over HTTPS at the given ip and port by posting JSON to its Pairing,
 * InitiateSale or CompleteSale, GetSaleResult and CreateReport endpoints. Every call stamps one
 * shared transaction handle with the current time and a time-based sequence number. It then wraps
 * the handle with that call's payload and serializes the request before sending. Each method
 * builds its own handler and HttpClient and disposes the client when it returns. Failures never
 * reach the caller as exceptions: HTTP error statuses and thrown errors are both folded into
 * HasError and Message on the returned object.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Zensaro.Kiosk.ApiClients.PovaModels;
using Telbetra.PosLibrary.Pavo.Models;
using Newtonsoft.Json;

namespace Zensaro.Kiosk.ApiClients
{
	public class PavoClient
	{
		private string _ip;

		private string _port;

		private string _url;

		private string _serialNumber;

		/// <summary>
		/// One handle object is shared by every call. Serial number and fingerprint are fixed at
		/// construction, while date and sequence are overwritten on each request.
		/// </summary>
		private PavoTransactionHandle _transactionHandle;

		public PavoClient(string ip, string port, string serialNumber)
		{
			_ip = ip;
			_port = port;
			_url = "https://" + ip + ":" + port;
			_serialNumber = serialNumber;
			_transactionHandle = new PavoTransactionHandle
			{
				SerialNumber = _serialNumber,
				Fingerprint = "zensarocloudprint"
			};
		}

		/// <summary>
		/// Sends only the transaction handle. Any exception, including a timeout, is caught by the
		/// single general block and reported with its bare message.
		/// </summary>
		public async Task<PavoPairingResponse> Pairing()
		{
			HttpClientHandler handler = new HttpClientHandler
			{
				ServerCertificateCustomValidationCallback = (HttpRequestMessage sender, X509Certificate2 cert, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => true
			};
			// Starts as an empty object so the error paths have something to fill; a successful
			// call replaces it entirely.
			PavoPairingResponse result = new PavoPairingResponse();
			PavoPairingRequest input = new PavoPairingRequest();
			_transactionHandle.TransactionDate = DateTime.Now;
			_transactionHandle.TransactionSequence = GenerateUniqueId();
			input.TransactionHandle = _transactionHandle;
			using HttpClient client = new HttpClient(handler);
			// The body is serialized here, before the first await, so it holds this call's date
			// and sequence even if a later call overwrites the shared handle.
			StringContent content = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");
			try
			{
				client.DefaultRequestHeaders.Accept.Clear();
				HttpResponseMessage response = await client.PostAsync(_url + "/Pairing", content);
				string apiResult = await response.Content.ReadAsStringAsync();
				if (response.IsSuccessStatusCode)
				{
					// If the body is the JSON literal null, the deserializer yields null, and that
					// is what the method returns.
					result = JsonConvert.DeserializeObject<PavoPairingResponse>(apiResult);
				}
				else
				{
					// A non-success status is not treated as an exception: the status code, reason
					// phrase and raw body are joined into Message.
					result.HasError = true;
					result.Message = $"{response.StatusCode}: {response.ReasonPhrase} - {apiResult}";
				}
			}
			catch (Exception ex)
			{
				result.HasError = true;
				result.Message = ex.Message;
			}
			return result;
		}

		/// <summary>
		/// isInitiate picks the endpoint: true posts to /InitiateSale and false to /CompleteSale,
		/// with the same request shape either way.
		/// </summary>
		public async Task<PavoResponse<PavoSaleResultResponse>> StartSale(PavoInitiateSaleRequest data, bool isInitiate)
		{
			HttpClientHandler handler = new HttpClientHandler
			{
				ServerCertificateCustomValidationCallback = (HttpRequestMessage sender, X509Certificate2 cert, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => true
			};
			PavoResponse<PavoSaleResultResponse> result = new PavoResponse<PavoSaleResultResponse>();
			PavoRequest<PavoInitiateSaleRequest> input = new PavoRequest<PavoInitiateSaleRequest>();
			_transactionHandle.TransactionDate = DateTime.Now;
			_transactionHandle.TransactionSequence = GenerateUniqueId();
			input.TransactionHandle = _transactionHandle;
			input.Sale = data;
			using HttpClient client = new HttpClient(handler)
			{
				Timeout = TimeSpan.FromMinutes(5.0)
			};
			// The five-minute timeout set on this client applies only to sale calls; the other
			// methods keep HttpClient's default of 100 seconds.
			StringContent content = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");
			try
			{
				client.DefaultRequestHeaders.Accept.Clear();
				HttpResponseMessage response = await client.PostAsync(_url + (isInitiate ? "/InitiateSale" : "/CompleteSale"), content);
				string apiResult = await response.Content.ReadAsStringAsync();
				if (response.IsSuccessStatusCode)
				{
					result = JsonConvert.DeserializeObject<PavoResponse<PavoSaleResultResponse>>(apiResult);
				}
				else
				{
					result.HasError = true;
					result.Message = $"{response.StatusCode}: {response.ReasonPhrase} - {apiResult}";
				}
			}
			catch (HttpRequestException ex4)
			{
				// The specific catch blocks must come before the general Exception block, which
				// takes whatever they do not match and prefixes its own message.
				result.HasError = true;
				result.Message = "İstek hatası: " + ex4.Message;
			}
			catch (TaskCanceledException ex3) when (ex3.CancellationToken.IsCancellationRequested)
			{
				// Chosen when the exception's own token reports cancellation; any other
				// TaskCanceledException falls to the next block and gets the timeout message.
				result.HasError = true;
				result.Message = "İstek iptal edildi. " + ex3.Message;
			}
			catch (TaskCanceledException ex2)
			{
				result.HasError = true;
				result.Message = "İstek zaman aşımına uğradı. " + ex2.Message;
			}
			catch (Exception ex)
			{
				result.HasError = true;
				result.Message = "Hata: " + ex.Message;
			}
			return result;
		}

		/// <summary>
		/// Follows the same flow as StartSale, but with the default timeout, posting to
		/// /GetSaleResult with the caller's data under the wrapper's Sale property.
		/// </summary>
		public async Task<PavoResponse<PavoSaleResultResponse>> GetSaleResult(PavoGetSaleResultRequest data)
		{
			HttpClientHandler handler = new HttpClientHandler
			{
				ServerCertificateCustomValidationCallback = (HttpRequestMessage sender, X509Certificate2 cert, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => true
			};
			PavoResponse<PavoSaleResultResponse> result = new PavoResponse<PavoSaleResultResponse>();
			PavoRequest<PavoGetSaleResultRequest> input = new PavoRequest<PavoGetSaleResultRequest>();
			_transactionHandle.TransactionDate = DateTime.Now;
			_transactionHandle.TransactionSequence = GenerateUniqueId();
			input.TransactionHandle = _transactionHandle;
			input.Sale = data;
			using HttpClient client = new HttpClient(handler);
			StringContent content = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");
			try
			{
				client.DefaultRequestHeaders.Accept.Clear();
				HttpResponseMessage response = await client.PostAsync(_url + "/GetSaleResult", content);
				string apiResult = await response.Content.ReadAsStringAsync();
				if (response.IsSuccessStatusCode)
				{
					result = JsonConvert.DeserializeObject<PavoResponse<PavoSaleResultResponse>>(apiResult);
				}
				else
				{
					result.HasError = true;
					result.Message = $"{response.StatusCode}: {response.ReasonPhrase} - {apiResult}";
				}
			}
			catch (HttpRequestException ex4)
			{
				result.HasError = true;
				result.Message = "İstek hatası: " + ex4.Message;
			}
			catch (TaskCanceledException ex3) when (ex3.CancellationToken.IsCancellationRequested)
			{
				result.HasError = true;
				result.Message = "İstek iptal edildi. " + ex3.Message;
			}
			catch (TaskCanceledException ex2)
			{
				result.HasError = true;
				result.Message = "İstek zaman aşımına uğradı. " + ex2.Message;
			}
			catch (Exception ex)
			{
				result.HasError = true;
				result.Message = "Hata: " + ex.Message;
			}
			return result;
		}

		public async Task<PavoResponse<PavoCreateReportResponse>> CreateReport(string report)
		{
			HttpClientHandler handler = new HttpClientHandler
			{
				ServerCertificateCustomValidationCallback = (HttpRequestMessage sender, X509Certificate2 cert, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => true
			};
			PavoResponse<PavoCreateReportResponse> result = new PavoResponse<PavoCreateReportResponse>();
			PavoCreateReportRequest input = new PavoCreateReportRequest();
			_transactionHandle.TransactionDate = DateTime.Now;
			_transactionHandle.TransactionSequence = GenerateUniqueId();
			input.TransactionHandle = _transactionHandle;
			// The report value is passed through unchanged; a null or empty value is still sent.
			input.ReportType = report;
			using HttpClient client = new HttpClient(handler);
			StringContent content = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");
			try
			{
				client.DefaultRequestHeaders.Accept.Clear();
				HttpResponseMessage response = await client.PostAsync(_url + "/CreateReport", content);
				string apiResult = await response.Content.ReadAsStringAsync();
				if (response.IsSuccessStatusCode)
				{
					result = JsonConvert.DeserializeObject<PavoResponse<PavoCreateReportResponse>>(apiResult);
				}
				else
				{
					result.HasError = true;
					result.Message = $"{response.StatusCode}: {response.ReasonPhrase} - {apiResult}";
				}
			}
			catch (HttpRequestException ex4)
			{
				result.HasError = true;
				result.Message = "İstek hatası: " + ex4.Message;
			}
			catch (TaskCanceledException ex3) when (ex3.CancellationToken.IsCancellationRequested)
			{
				result.HasError = true;
				result.Message = "İstek iptal edildi. " + ex3.Message;
			}
			catch (TaskCanceledException ex2)
			{
				result.HasError = true;
				result.Message = "İstek zaman aşımına uğradı. " + ex2.Message;
			}
			catch (Exception ex)
			{
				result.HasError = true;
				result.Message = "Hata: " + ex.Message;
			}
			return result;
		}

		/// <summary>
		/// Formats local time from a two-digit year down to hundredths of a second, 14 digits in
		/// all, which fits in a long. Two calls within the same hundredth return the same number,
		/// and the value goes down if the local clock moves back.
		/// </summary>
		private long GenerateUniqueId()
		{
			return long.Parse(DateTime.Now.ToString("yyMMddHHmmssff"));
		}
	}
}
