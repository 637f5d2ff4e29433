/*
 * Runs a two-way message protocol over a duplex pipe. Each frame is a fixed-size header, then an
 * optional UTF-8 method name of at most 255 bytes, then an optional payload. A read loop queued by
 * the constructor parses incoming frames. It hands notifications and requests to the supplied
 * handler dictionaries, and it completes this side's pending requests from responses and error
 * responses, matched by id. All writers share one write buffer guarded by one write semaphore, so
 * the header, name and payload of one message never interleave with another. Cancelling the shared
 * token source stops the loop and fails requests that are still waiting.
 */
using ServiceProvider.Common.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ServiceProvider.Common.Rpc {
	internal sealed class RpcConnection : IDisposable, IRpc {
		/// <summary>
		/// No byte-order mark, and invalid bytes are replaced instead of throwing. It encodes
		/// method names and error texts and decodes incoming ones.
		/// </summary>
		private readonly static Encoding _encoding = new UTF8Encoding(false, false);

		/// <summary>
		/// Upper bound on payload size. It is enforced on sending (Notify, Request, SendError) and
		/// on receiving in ReadLoop before the payload array is allocated.
		/// </summary>
		private const Int32 _parametersMaxLenght = 1_048_576;

		/// <summary>
		/// Holds one outgoing header plus a method name of up to Byte.MaxValue bytes. Every send
		/// method shares it, so it may only be touched while holding _writeSemaphore.
		/// </summary>
		private readonly Byte[] _writeBuffer = new Byte[MessageHeader.HeaderLength + Byte.MaxValue];
		/// <summary>
		/// ReadLoop reads the header and then the method name (at most 255 bytes) into this buffer,
		/// one after the other.
		/// </summary>
		private readonly Byte[] _readBuffer = new Byte[Byte.MaxValue];

		/// <summary>
		/// Incremented only under _writeSemaphore, so concurrent Request calls get distinct ids
		/// until the counter wraps past Int32.MaxValue.
		/// </summary>
		private Int32 _nextWriteId;

		private readonly SemaphoreSlim _writeSemaphore = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim _readSemaphore = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Outgoing requests waiting for a reply, keyed by the id written in their header.
		/// HandleResponse and HandleErrorResponse remove and complete them.
		/// </summary>
		private readonly ConcurrentDictionary<Int32, TaskCompletionSource<Byte[]>> _runningRequests = new ConcurrentDictionary<Int32, TaskCompletionSource<Byte[]>>();
		/// <summary>
		/// Incoming requests whose handler is still running, keyed by the peer's id, so that a
		/// Cancellation frame can cancel the matching source.
		/// </summary>
		private readonly ConcurrentDictionary<Int32, CancellationTokenSource> _executingRequests = new ConcurrentDictionary<Int32, CancellationTokenSource>();


		private readonly CancellationTokenSource _cts;
		private readonly CancellationToken _rpcCt;

		/// <summary>
		/// Switched from 0 to 1 by the first Dispose through Interlocked.Exchange, so the
		/// cancel-and-wait part runs only once.
		/// </summary>
		private volatile Int32 _disposed;

		private readonly IDuplexPipe _duplexPipe;
		private readonly ILogger _logger;

		private readonly IReadOnlyDictionary<String, Action<Byte[]>> _notificationHandlers;
		private readonly IReadOnlyDictionary<String, Func<Byte[], CancellationToken, Task<Byte[]>>> _requestHandlers;

		/// <summary>
		/// The read loop is queued only after all fields are set, so handlers may be called as soon
		/// as construction returns.
		/// </summary>
		public RpcConnection(IDuplexPipe duplexPipe, ILogger logger, IReadOnlyDictionary<String, Action<Byte[]>> notificationHandlers, IReadOnlyDictionary<String, Func<Byte[], CancellationToken, Task<Byte[]>>> requestHandlers) {
			_cts = new CancellationTokenSource();

			_duplexPipe = duplexPipe;
			_logger = logger;
			_notificationHandlers = notificationHandlers;
			_requestHandlers = requestHandlers;
			_rpcCt = _cts.Token;

			// Führe ReadLoop() in einem Thread von dem ThreadPool aus, da es sonst das System nach einem kurzem Freeze wegen Deadlocks sperrt.
			ThreadPool.QueueUserWorkItem(WaitCallBack, this);
		}

		/// <summary>
		/// As async void it must catch everything itself. Cancellation ends silently. Any other
		/// failure is logged and cancels the connection token, so waiting requests fail and later
		/// calls throw ObjectDisposedException.
		/// </summary>
		private static async void WaitCallBack(Object obj) {
			var connection = (RpcConnection)obj;
			var ct = connection._rpcCt;

			if (ct.IsCancellationRequested) {
				return;
			}

			try {
				await connection.ReadLoop(ct);
			} catch (TaskCanceledException) {
			} catch (Exception ex) {
				connection._logger.LogError("Unerwarteter Fehler in ReadLoop.", ex);
				try {
					connection._cts.Cancel();
				} catch (ObjectDisposedException) { }
			}
		}

		/// <summary>
		/// Validates synchronously so the caller gets argument and disposal errors directly. The
		/// write itself runs fire-and-forget in NotifyInternal, whose failures are only logged.
		/// </summary>
		public void Notify(String method, Byte[] parameters) {
			if (_rpcCt.IsCancellationRequested) {
				throw new ObjectDisposedException(nameof(RpcConnection));
			}

			if (parameters.Length > _parametersMaxLenght) {
				throw new ArgumentException("Die Parameter sind zu lang.", nameof(parameters));
			}

			var methodNameLength = _encoding.GetByteCount(method);
			if (methodNameLength > Byte.MaxValue) {
				throw new ArgumentException("Der Methodenname ist zu lang.");
			}

			NotifyInternal(method, methodNameLength, parameters, _rpcCt);
		}

		/// <summary>
		/// Notifications use id -1 because no reply is ever matched to them.
		/// </summary>
		private async void NotifyInternal(String method, Int32 methodNameLength, Byte[] parameters, CancellationToken ct) {
			try {
				// Semaphore anfragen
				await _writeSemaphore.WaitAsync(ct).ConfigureAwait(false);
				try {
					// Message-Header schreiben
					var writeHeader = new MessageHeader(MessageType.Notification, -1, parameters.Length, (Byte)methodNameLength);
					// The name bytes go directly after the header, so header and name leave in one
					// write. The payload follows in a second write while the semaphore is still
					// held.
					writeHeader.WriteToBuffer(_writeBuffer);
					// Methodenname schreiben
					_ = _encoding.GetBytes(method, 0, method.Length, _writeBuffer, MessageHeader.HeaderLength);
					// Methodenname und Header schreiben
					await _duplexPipe.WriteAsync(new ArraySegment<Byte>(_writeBuffer, 0, MessageHeader.HeaderLength + methodNameLength), ct).ConfigureAwait(false);
					// Parameter schreiben schreiben
					await _duplexPipe.WriteAsync(new ArraySegment<Byte>(parameters), ct).ConfigureAwait(false);
				} finally {
					// Semaphore freigeben
					_writeSemaphore.Release();
				}
			} catch (Exception ex) {
				_logger.LogError("Fehler beim Senden der Notification " + method, ex);
			}

		}

		/// <summary>
		/// Sends a request frame and waits for the reply with the same id. The caller's token only
		/// cuts short the wait for the semaphore. The writes use the connection token alone, so a
		/// caller cancel cannot stop a frame halfway through.
		/// </summary>
		public async Task<Byte[]> Request(String method, Byte[] parameters, CancellationToken ct) {
			if (_rpcCt.IsCancellationRequested) {
				throw new ObjectDisposedException(nameof(RpcConnection));
			}

			if (parameters.Length > _parametersMaxLenght) {
				throw new ArgumentException("Die Parameter sind zu lang.", nameof(parameters));
			}

			var methodNameLength = _encoding.GetByteCount(method);
			if (methodNameLength > Byte.MaxValue) {
				throw new ArgumentException("Der Methodenname ist zu lang.");
			}

			var tcs = new TaskCompletionSource<Byte[]>();
			using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, _rpcCt)) {
				var cancellationToken = linkedCts.Token;
				// Semaphore anfragen
				await _writeSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
				Int32 id;
				try {
					// The id is taken and the completion source registered before writing, so a
					// fast reply cannot arrive before its entry exists.
					id = _nextWriteId;
					_nextWriteId++;

					_ = _runningRequests.TryAdd(id, tcs);

					// Message-Header schreiben
					var writeHeader = new MessageHeader(MessageType.Request, id, parameters.Length, (Byte)methodNameLength);
					writeHeader.WriteToBuffer(_writeBuffer);
					// Methodenname schreiben
					_ = _encoding.GetBytes(method, 0, method.Length, _writeBuffer, MessageHeader.HeaderLength);
					// Methodenname und Header schreiben
					await _duplexPipe.WriteAsync(new ArraySegment<Byte>(_writeBuffer, 0, MessageHeader.HeaderLength + methodNameLength), _rpcCt).ConfigureAwait(false);
					// Parameter schreiben schreiben
					await _duplexPipe.WriteAsync(new ArraySegment<Byte>(parameters), _rpcCt).ConfigureAwait(false);
				} finally {
					// Semaphore freigeben
					_writeSemaphore.Release();
				}

				// After sending, a caller cancel marks the task cancelled and sends the peer a
				// Cancellation frame for this id. Connection shutdown instead fails the task with
				// ObjectDisposedException. Register runs the callback at once if the token is
				// already cancelled.
				using (ct.Register(async () => {
					try {
						_ = tcs.TrySetCanceled();
						await WriteCanceled(id, _rpcCt);
					} catch (Exception ex) {
						_logger.LogError($"Fehler beim Senden des Abbruchs für Id {id}", ex);
					}
				}))
				using (_rpcCt.Register(() => tcs.TrySetException(new ObjectDisposedException(nameof(RpcConnection))))) {
					return await tcs.Task.ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// A Cancellation frame is header-only, with zero payload length and zero name length; only
		/// the id identifies the request.
		/// </summary>
		private async Task WriteCanceled(Int32 id, CancellationToken cancellationToken) {
			// Semaphore anfragen
			await _writeSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try {
				// Message-Header schreiben
				var writeHeader = new MessageHeader(MessageType.Cancellation, id, 0, 0);
				writeHeader.WriteToBuffer(_writeBuffer);
				// Header schreiben
				await _duplexPipe.WriteAsync(new ArraySegment<Byte>(_writeBuffer, 0, MessageHeader.HeaderLength), cancellationToken).ConfigureAwait(false);
			} finally {
				// Semaphore freigeben
				_writeSemaphore.Release();
			}
		}

		/// <summary>
		/// Reads one frame per iteration, reading the name and payload only when their lengths are
		/// non-zero. The read semaphore is released before dispatch, and Dispose waits on it so an
		/// in-progress read can finish. Requests are started without being awaited, while
		/// notification handlers run inline on this loop.
		/// </summary>
		private async Task ReadLoop(CancellationToken ct) {
			while (!ct.IsCancellationRequested) {
				String methodName = null;
				Byte[] parameter = null;

				await _readSemaphore.WaitAsync(ct);
				MessageHeader header;
				try {
					await _duplexPipe.ReadExactlyAsync(new ArraySegment<Byte>(_readBuffer, 0, MessageHeader.HeaderLength), ct).ConfigureAwait(false);

					header = MessageHeader.Read(_readBuffer);

					// Methodennamen lesen, falls er vorhanden ist
					if (header.MethodNameLength > 0) {
						await _duplexPipe.ReadExactlyAsync(new ArraySegment<Byte>(_readBuffer, 0, header.MethodNameLength), ct).ConfigureAwait(false);
						methodName = _encoding.GetString(_readBuffer, 0, header.MethodNameLength);
					}

					// Parameter lesen, falls vorhanden
					if (header.ParameterLength > 0) {
						// Checked before allocating, so a header claiming a huge length gets no
						// array. The exception leaves the loop, and WaitCallBack then logs it and
						// cancels the connection.
						if (header.ParameterLength > _parametersMaxLenght) {
							throw new ArgumentException("Die Parameter sind zu lang.");
						}

						parameter = new Byte[header.ParameterLength];
						await _duplexPipe.ReadExactlyAsync(new ArraySegment<Byte>(parameter), ct).ConfigureAwait(false);
					}
				} finally {
					_readSemaphore.Release();
				}

				// A missing payload is passed on as an empty array rather than null. Message types
				// not listed here are skipped.
				switch (header.MessageType) {
					case MessageType.Notification: {
						HandleNotification(methodName, parameter ?? new Byte[0]);
						break;
					}
					case MessageType.Request: {
						HandleRequest(header.MessageId, methodName, parameter ?? new Byte[0], ct);
						break;
					}
					case MessageType.Cancellation: {
						HandleCancellation(header.MessageId);
						break;
					}
					case MessageType.Response: {
						HandleResponse(header.MessageId, parameter ?? new Byte[0]);
						break;
					}
					case MessageType.ErrorResponse: {
						HandleErrorResponse(header.MessageId, parameter ?? new Byte[0]);
						break;
					}
				}

				methodName = null;
				parameter = null;
			}
		}

		/// <summary>
		/// A reply for an unknown id is only logged. TrySetResult leaves a task that is already
		/// cancelled or failed unchanged.
		/// </summary>
		private void HandleResponse(Int32 messageId, Byte[] parameter) {
			if (_runningRequests.TryRemove(messageId, out var tcs)) {
				_ = tcs.TrySetResult(parameter ?? new Byte[0]);
			} else {
				_logger.LogError($"Unerwartete Antwort mit Id {messageId}");
			}
		}

		/// <summary>
		/// The payload is the peer's error text in UTF-8. It becomes the message of a plain
		/// Exception thrown from the waiting Request.
		/// </summary>
		private void HandleErrorResponse(Int32 messageId, Byte[] parameter) {
			var errormessage = _encoding.GetString(parameter);
			if (_runningRequests.TryRemove(messageId, out var tcs)) {
				_ = tcs.TrySetException(new Exception(errormessage));
			} else {
				_logger.LogError($"Unerwartete Fehlerantwort mit Id {messageId} und Fehlertext \"{errormessage}\"");
			}
		}

		/// <summary>
		/// This only signals the token; the handler decides when to stop, after which HandleRequest
		/// sends an error reply. Ids not currently running are ignored.
		/// </summary>
		private void HandleCancellation(Int32 messageId) {
			// Request abbrechen, falls läuft
			if (_executingRequests.TryGetValue(messageId, out var cts)) {
				try {
					cts.Cancel();
				} catch (ObjectDisposedException) { }
			}
		}

		/// <summary>
		/// Answers with a Response on success. It answers with an ErrorResponse for a missing name,
		/// an unknown method, a handler failure or a peer cancel. A duplicate id gets no answer.
		/// </summary>
		private async void HandleRequest(Int32 messageId, String methodName, Byte[] parameter, CancellationToken ct) {
			try {
				if (methodName is null) {
					var errormessage = "Request ohne Methodennamen erhalten.";
					_logger.LogError(errormessage);
					await SendError(messageId, _encoding.GetBytes(errormessage), ct).ConfigureAwait(false);
					return;
				}

				if (!_requestHandlers.TryGetValue(methodName, out var requestHandler)) {
					var errormessage = "Unbekannter Request \"" + methodName + "\"";
					_logger.LogWarning(errormessage);
					await SendError(messageId, _encoding.GetBytes(errormessage), ct).ConfigureAwait(false);
					return;
				}

				// The handler's token fires either when the peer cancels (through cts in
				// _executingRequests) or when the connection shuts down (ct).
				using (var cts = new CancellationTokenSource())
				using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, ct)) {
					if (!_executingRequests.TryAdd(messageId, cts)) {
						_logger.LogError($"Anfrage für id {messageId} wurde mehrfach geschickt.");
						return;
					}

					// A cancel by the peer, or one coming from inside the handler, yields an
					// "aborted" error reply. Only a cancel caused by connection shutdown is
					// rethrown, and the outer catch swallows it because no reply can be written
					// then.
					try {
						var result = await requestHandler(parameter, linkedCts.Token).ConfigureAwait(false);
						await SendResponse(messageId, result, ct).ConfigureAwait(false);
					} catch (TaskCanceledException) {
						// Falls cts abgebrochen wurde, dann wurde er manuell abgebrochen. Ansonsten nicht
						if (cts.IsCancellationRequested || !ct.IsCancellationRequested) {
							await SendError(messageId, _encoding.GetBytes("Anfrage abgebrochen."), ct).ConfigureAwait(false);
						} else {
							throw;
						}
					} catch (Exception ex) {
						await SendError(messageId, _encoding.GetBytes(ex.Message), ct).ConfigureAwait(false);
					} finally {
						// Removed on every exit path, so a late Cancellation for this id finds
						// nothing and the id can be used again.
						_ = _executingRequests.TryRemove(messageId, out _);
					}
				}
			} catch (TaskCanceledException) {
			} catch (Exception ex) when (!(ex is TaskCanceledException)) {
				_logger.LogError("Unerwarteter Fehler in HandleRequest", ex);
			}
		}

		/// <summary>
		/// Response frames carry no method name; name length 0 and only the id link them to the
		/// request.
		/// </summary>
		private async Task SendResponse(Int32 messageId, Byte[] result, CancellationToken ct) {
			// Semaphore anfragen
			await _writeSemaphore.WaitAsync(ct).ConfigureAwait(false);
			try {
				// Message-Header schreiben
				var writeHeader = new MessageHeader(MessageType.Response, messageId, result.Length, 0);
				writeHeader.WriteToBuffer(_writeBuffer);
				// Header schreiben
				await _duplexPipe.WriteAsync(new ArraySegment<Byte>(_writeBuffer, 0, MessageHeader.HeaderLength), ct).ConfigureAwait(false);
				// Parameter schreiben schreiben
				await _duplexPipe.WriteAsync(new ArraySegment<Byte>(result), ct).ConfigureAwait(false);
			} finally {
				// Semaphore freigeben
				_writeSemaphore.Release();
			}
		}

		/// <summary>
		/// The outgoing payload limit also applies to error texts, which may come from arbitrary
		/// exception messages.
		/// </summary>
		private async Task SendError(Int32 messageId, Byte[] parameters, CancellationToken cancellationToken) {
			if (parameters.Length > _parametersMaxLenght) {
				throw new ArgumentException("Die Parameter sind zu lang.", nameof(parameters));
			}

			// Semaphore anfragen
			await _writeSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try {
				// Message-Header schreiben
				var writeHeader = new MessageHeader(MessageType.ErrorResponse, messageId, parameters.Length, 0);
				writeHeader.WriteToBuffer(_writeBuffer);
				// Header schreiben
				await _duplexPipe.WriteAsync(new ArraySegment<Byte>(_writeBuffer, 0, MessageHeader.HeaderLength), cancellationToken).ConfigureAwait(false);
				// Parameter schreiben schreiben
				await _duplexPipe.WriteAsync(new ArraySegment<Byte>(parameters), cancellationToken).ConfigureAwait(false);
			} finally {
				// Semaphore freigeben
				_writeSemaphore.Release();
			}
		}

		/// <summary>
		/// Runs synchronously on the read loop, so a slow handler delays every later frame. Handler
		/// exceptions are logged and do not stop the loop.
		/// </summary>
		private void HandleNotification(String methodName, Byte[] parameter) {
			if (methodName is null) {
				_logger.LogError("Notification ohne Methodennamen erhalten.");
				return;
			}

			if (_notificationHandlers.TryGetValue(methodName, out var notificationHandler)) {
				try {
					notificationHandler(parameter);
				} catch (Exception ex) {
					_logger.LogError("Fehler beim Verarbeiten der Notification \"" + methodName + "\".", ex);
				}
			} else {
				_logger.LogWarning("Unbekannte Notification \"" + methodName + "\"");
			}
		}

		/// <summary>
		/// Only the first call cancels and then takes both semaphores, waiting for a read or write
		/// in progress to leave its critical section. Cancelling first makes the read loop and the
		/// waiting writers stop. The token source and semaphores are disposed on every call.
		/// </summary>
		public void Dispose() {
			if (Interlocked.Exchange(ref _disposed, 1) == 0) {
				_cts.Cancel();

				// Es kann weiter geschrieben werden, bis die Verbindung geschlossen wird, also muss sie nicht behandelt werden.
				_readSemaphore.Wait();
				_writeSemaphore.Wait();
			}

			_cts.Dispose();
			_readSemaphore.Dispose();
			_writeSemaphore.Dispose();
		}
	}
}
