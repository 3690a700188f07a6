/*
 * Downloads one URL to a file over a raw TCP socket, writing the HTTP/1.1 request by hand and
 * parsing the response itself. DownloadAsync runs the work on the thread pool.
 * DownloadWithHttpClientAsync retries the transfer with growing delays and raises Downloaded with
 * FilePath on success; a final failure becomes a Downloaded event carrying ErrorMessage. A
 * transfer may tunnel through a proxy with CONNECT, wraps the socket in TLS for https, and
 * requires a 2xx status. It then reads the body as chunks or as a fixed or open-ended length, and
 * ProgressChanged is raised only on the latter path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace EvlaLia.Windows.Data
{
	public delegate void DownloadedEventHandler(object sender, DownloadedEventArgs e);
	public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

	public class DownloadedEventArgs
	{
		public bool Cancelled { get; set; }
		public string ErrorMessage { get; set; }
		public string FilePath { get; set; }
	}

	public class ProgressChangedEventArgs
	{
		public long BytesReceived { get; set; }
		public long TotalBytesToReceive { get; set; }
	}

	public class IsolatedDownloader
	{
		private const int DownloadBufferSize = 2 * 1024 * 1024; // 2MB

		public string Url { get; private set; }
		public string FilePath { get; private set; }
		public WebProxy Proxy { get; private set; }

		public event DownloadedEventHandler Downloaded;
		public event ProgressChangedEventHandler ProgressChanged;

		public void CancelAsync()
		{
		}

		public int Parts { get; set; } = 1;

		/// <summary>
		/// With no proxy given, the system proxy is used only when it returns a URI different from
		/// the URL itself, since an equal URI means no proxy. Any error while resolving it leaves
		/// Proxy null.
		/// </summary>
		public IsolatedDownloader(string url, string filePath, WebProxy proxy)
		{
			Url = url;
			FilePath = filePath;
			Proxy = proxy;

			if (proxy == null)
			{
				try
				{
					IWebProxy systemProxy = WebRequest.GetSystemWebProxy();
					if (systemProxy != null)
					{
						Uri proxyUri = systemProxy.GetProxy(new Uri(url));
						if (proxyUri != null && !proxyUri.Equals(new Uri(url)) && !string.IsNullOrEmpty(proxyUri?.AbsoluteUri))
						{
							Proxy = new WebProxy(proxyUri);
						}
					}
				}
				catch (Exception)
				{
					// Ignore proxy errors
				}
			}
		}

		/// <summary>
		/// Returns at once. Every failure, the last retry's included, reaches the caller only as a
		/// Downloaded event with ErrorMessage set, raised on a thread-pool thread.
		/// </summary>
		public void DownloadAsync()
		{
			Task.Run(async () =>
			{
				try
				{
					await DownloadWithHttpClientAsync();
				}
				catch (Exception ex)
				{
					Downloaded?.Invoke(this, new DownloadedEventArgs
					{
						Cancelled = false,
						ErrorMessage = "IsolatedDownloader failed: " + ex.Message,
						FilePath = null
					});
				}
			});
		}

		private async Task DownloadWithHttpClientAsync()
		{
			int maxRetries = 3;
			int retryCount = 0;
			
			// At most four attempts, the first plus three retries. The waits after failures 1, 2
			// and 3 are 2000, 4000 and 8000 ms, so the 30000 ms cap is not reached.
			while (retryCount <= maxRetries)
			{
				try
				{
					// 원시 TCP 연결 사용 (완전한 소켓 옵션 제어)
					await DownloadWithRawTcpAsync();
					
					Downloaded?.Invoke(this, new DownloadedEventArgs
					{
						Cancelled = false,
						ErrorMessage = null,
						FilePath = FilePath
					});
					break;
				}
				catch (Exception ex)
				{
					retryCount++;
					if (retryCount <= maxRetries)
					{
						// 지수 백오프로 재시도
						int delayMs = Math.Min(2000 * (int)Math.Pow(2, retryCount - 1), 30000);
						await Task.Delay(delayMs);
					}
					else
					{
						// After the fourth failure, this wraps the last exception and propagates
						// to DownloadAsync.
						throw new Exception($"IsolatedDownloader failed after {maxRetries} retries: {ex.Message}", ex);
					}
				}
			}
		}



		/// <summary>
		/// 원시 TCP 소켓을 사용하여 파일을 다운로드합니다.
		/// </summary>
		private async Task DownloadWithRawTcpAsync()
		{
			var uri = new Uri(Url);
			string host = uri.Host;
			int port = uri.Port;
			bool useHttps = uri.Scheme == "https";
			// Uri supplies default ports for http and https, so this fallback applies only when
			// Port is not positive.
			if (port <= 0)
				port = useHttps ? 443 : 80;
			
			// 원시 TCP 소켓 연결 설정
			TcpClient tcpClient = null;
			try
			{
				tcpClient = new TcpClient();
				
				// 최적화된 소켓 옵션 설정
				tcpClient.ReceiveTimeout = 120000; // 120초 (더 길게)
				tcpClient.SendTimeout = 120000; // 120초
				tcpClient.NoDelay = false; // Nagle 알고리즘 활성화 (대용량 데이터에 효율적)
				// Linger on with zero seconds makes Close reset the connection rather than wait
				// for unsent data.
				tcpClient.LingerState = new LingerOption(true, 0);
				
				// 로우 레벨 소켓 옵션
				tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
				
				// 버퍼 크기 최적화
				tcpClient.ReceiveBufferSize = DownloadBufferSize;
				tcpClient.SendBufferSize = 256 * 1024; // 256KB
				
				// 프록시 사용 시
				if (Proxy != null)
				{
					// The socket connects to the proxy, and a CONNECT tunnel to host:port is
					// opened before any TLS or HTTP bytes, for http URLs too.
					await tcpClient.ConnectAsync(Proxy.Address.Host, Proxy.Address.Port);
					await SendProxyConnectRequest(tcpClient, host, port);
				}
				else
				{
					// 직접 연결
					await tcpClient.ConnectAsync(host, port);
				}
				
				var networkStream = tcpClient.GetStream();
				
				// HTTPS 사용 시 SSL 인증서
				Stream stream = networkStream;
				if (useHttps)
				{
					var sslStream = new SslStream(networkStream, false);
					
					// The host name is used for SNI and for checking the server certificate's
					// name.
					await sslStream.AuthenticateAsClientAsync(host);
					stream = sslStream;
				}
				
				// HTTP GET 요청 생성
				string path = uri.PathAndQuery;
				if (string.IsNullOrEmpty(path)) path = "/";
				
				// Connection: close lets the server end the body by closing the socket; the
				// fixed-length reader depends on that when no Content-Length is sent.
				string httpRequest = $"GET {path} HTTP/1.1\r\n" +
									   $"Host: {host}\r\n" +
									   $"User-Agent: RawTcpDownloader_{Guid.NewGuid():N}\r\n" +
									   "Accept: */*\r\n" +
									   "Connection: close\r\n" +
						   "Cache-Control: no-cache\r\n" +
						   "Pragma: no-cache\r\n" +
									   "\r\n";
				
				byte[] requestBytes = Encoding.UTF8.GetBytes(httpRequest);
				await stream.WriteAsync(requestBytes, 0, requestBytes.Length);
				await stream.FlushAsync();
				
				// HTTP 응답 읽기 및 파일 저장
				await ReadHttpResponseAndSaveFile(stream, FilePath);
			}
			finally
			{
				// 리소스 정리
				if (tcpClient != null)
				{
					try
					{
						// 데이터 스트림 먼저 정리
						if (tcpClient.Connected)
						{
							var networkStream = tcpClient.GetStream();
							networkStream.Close();
						}
						
						// TcpClient 리소스 해제
						tcpClient.Close();
						tcpClient.Dispose();
					}
					catch
					{
						// 정리 중 오류는 무시
					}
					finally
					{
						tcpClient = null;
					}
				}
				
				// 가비지 컬렉션 강제 실행
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
		}

		/// <summary>
		/// 프록시 서버에 CONNECT 요청 전송
		/// </summary>
		private async Task SendProxyConnectRequest(TcpClient tcpClient, string host, int port)
		{
			var networkStream = tcpClient.GetStream();
			string connectRequest = $"CONNECT {host}:{port} HTTP/1.1\r\n" +
									$"Host: {host}:{port}\r\n" +
									$"User-Agent: RawTcpDownloader_{Guid.NewGuid():N}\r\n" +
						   "Connection: close\r\n\r\n";
			
			byte[] requestBytes = Encoding.UTF8.GetBytes(connectRequest);
			await networkStream.WriteAsync(requestBytes, 0, requestBytes.Length);
			await networkStream.FlushAsync();
			
			// 프록시 응답 확인
			var reader = new StreamReader(networkStream);
			string response = await reader.ReadLineAsync();
			
			// Only a 200 reply opens the tunnel; e.g. "HTTP/1.1 407 Proxy Authentication Required"
			// fails the attempt, which is then retried.
			if (!response.StartsWith("HTTP/1.1 200") && !response.StartsWith("HTTP/1.0 200"))
				throw new Exception($"Proxy connection failed: {response}");
			
			// 빈 줄까지 읽기
			while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
		}

		/// <summary>
		/// HTTP 응답을 읽고 파일로 저장
		/// </summary>
		private async Task ReadHttpResponseAndSaveFile(Stream stream, string filePath)
		{
			// 상태줄 읽기
			var statusLine = await ReadLineAsync(stream);
			var statusParts = statusLine.Split(' ');
			// The code must be the second space-separated token, three characters long, starting
			// with 2. "HTTP/1.1 200 OK" passes; "HTTP/1.1 301 Moved" and "HTTP/1.1 404 Not Found"
			// throw, so redirects are not followed.
			if (statusParts.Length < 2 || statusParts[1].Length != 3 || statusParts[1][0] != '2')
				throw new Exception($"HTTP request failed: {statusLine}");
			
			// 헤더들 읽기
			long contentLength = -1;
			bool isChunked = false;
			
			string line;
			// Headers end at the first empty line or at end of stream. A missing Content-Length
			// leaves -1, meaning read until close; an unparsable one leaves 0, because TryParse
			// writes 0 on failure.
			while (!string.IsNullOrEmpty(line = await ReadLineAsync(stream)))
			{
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
				{
					long.TryParse(line.Substring("Content-Length:".Length).Trim(), out contentLength);
				}
				else if (line.StartsWith("Transfer-Encoding:", StringComparison.OrdinalIgnoreCase))
				{
					// The match is case-sensitive, and chunked takes precedence over any
					// Content-Length.
					if (line.Contains("chunked"))
						isChunked = true;
				}
			}
			
			// 파일 저장
			var directory = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				Directory.CreateDirectory(directory);
			
			// 대용량 파일 다운로드 최적화
			using (var fileStream = File.Create(filePath))
			{
				if (isChunked)
				{
					await ReadChunkedContent(stream, fileStream);
				}
				else
				{
					await ReadFixedContent(stream, fileStream, contentLength);
				}
			}
		}

		/// <summary>
		/// HTTP 라인 읽기
		/// </summary>
		private async Task<string> ReadLineAsync(Stream stream)
		{
			// Reads one byte at a time, so no body bytes are consumed past the line end. CR LF or
			// a bare LF ends the line, while a CR followed by another byte drops both. End of
			// stream returns whatever was read, possibly an empty string.
			var buffer = new System.Collections.Generic.List<byte>();
			byte[] b = new byte[1];
			
			while (await stream.ReadAsync(b, 0, 1) > 0)
			{
				if (b[0] == '\r')
				{
					if (await stream.ReadAsync(b, 0, 1) > 0 && b[0] == '\n')
						break;
					continue;
				}
				if (b[0] == '\n')
					break;
				buffer.Add(b[0]);
			}
			
			return Encoding.UTF8.GetString(buffer.ToArray());
		}

		/// <summary>
		/// 청크 인코딩된 컨텐츠 읽기
		/// </summary>
		private async Task ReadChunkedContent(Stream stream, FileStream fileStream)
		{
			while (true)
			{
				// 청크 크기 읽기
				string chunkSizeHex = await ReadLineAsync(stream);
				if (string.IsNullOrEmpty(chunkSizeHex))
					throw new IOException("Connection closed before the last chunk");
				
				// Sizes are hex; e.g. "1a2f" is 6703 bytes. A zero size ends the body, and any
				// trailer lines after it are not read.
				int chunkSize = int.Parse(chunkSizeHex, NumberStyles.HexNumber);
				if (chunkSize == 0)
					break;
				
				// 청크 데이터 읽기
				byte[] buffer = new byte[chunkSize];
				// Each chunk is read completely into its own buffer before it is written, so
				// memory grows with the largest chunk.
				int totalRead = 0;
				
				while (totalRead < chunkSize)
				{
					int bytesRead = await stream.ReadAsync(buffer, totalRead, chunkSize - totalRead);
					if (bytesRead == 0) throw new IOException($"Connection closed after {totalRead} of {chunkSize} chunk bytes");
					totalRead += bytesRead;
				}
				
				// 파일에 쓰기
				await fileStream.WriteAsync(buffer, 0, totalRead);
				
				// CRLF 읽기
				await ReadLineAsync(stream);
			}
		}

		/// <summary>
		/// 고정 길이 컨텐츠 읽기 (대용량 파일 최적화)
		/// </summary>
		private async Task ReadFixedContent(Stream stream, FileStream fileStream, long contentLength)
		{
			byte[] networkBuffer = new byte[DownloadBufferSize]; // 2MB 네트워크 버퍼
			// Reads of at most 2 MB are batched here and flushed once 25 MB is reached. The batch
			// is under 25 MB before each copy, so it never exceeds 27 MB.
			byte[] writeBuffer = new byte[50 * 1024 * 1024]; // 50MB 쓰기 버퍼 (대용량 파일용)
			int writeBufferPos = 0;
			long totalRead = 0;
			
			// A negative length means read until the server closes. Otherwise each read is capped,
			// so no byte past contentLength is requested.
			while (contentLength < 0 || totalRead < contentLength)
			{
				int toRead = contentLength < 0 ? networkBuffer.Length : (int)Math.Min(networkBuffer.Length, contentLength - totalRead);
				int bytesRead = await stream.ReadAsync(networkBuffer, 0, toRead);
				
				if (bytesRead == 0) break;
				
				// 쓰기 버퍼에 데이터 복사
				Buffer.BlockCopy(networkBuffer, 0, writeBuffer, writeBufferPos, bytesRead);
				writeBufferPos += bytesRead;
				totalRead += bytesRead;
				
				// 쓰기 버퍼가 가득 차거나 완료되면 파일에 쓰기
				if (writeBufferPos >= 25 * 1024 * 1024 || totalRead >= contentLength) // 25MB 또는 완료시
				{
					await fileStream.WriteAsync(writeBuffer, 0, writeBufferPos);
					writeBufferPos = 0;
				}
				
				// 진행상황 업데이트 (1MB마다)
				if (ProgressChanged != null && (totalRead % (1024 * 1024)) < (256 * 1024)) // 1MB마다
				{
					ProgressChanged(this, new ProgressChangedEventArgs 
					{ 
						BytesReceived = totalRead, 
						TotalBytesToReceive = contentLength 
					});
				}
			}
			
			// 남은 데이터가 있으면 쓰기
			if (writeBufferPos > 0)
			{
				await fileStream.WriteAsync(writeBuffer, 0, writeBufferPos);
			}
			
			// With a known length an early end throws, so the whole transfer restarts on retry;
			// with an unknown length any end counts as complete.
			if (contentLength >= 0 && totalRead < contentLength)
				throw new IOException($"Connection closed after {totalRead} of {contentLength} bytes");
		}
	}
}
