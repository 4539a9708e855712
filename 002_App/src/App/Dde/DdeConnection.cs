/*
 * Runs queued batches of service/topic/item requests on a background thread and raises events with
 * the results. Callers queue batches through AddBatch or AddItem. Start launches Run, which takes
 * batches in order from the head of a shared queue, requests each item through a client from
 * DdeClientManager, and raises events for each item, each batch and each error. The running flag
 * is the only signal the worker checks to finish, and Stop clears it and then joins the thread.
 * Consecutive items with the same service and topic reuse one attachment, which is released when
 * the next item differs or the batch ends.
 */
using System;
using System.Threading;
using App.Messaging;

namespace App.Dde {
	public class DdeConnection {
		/// <summary>
		/// Worker thread created by Start; null before the first Start and again after Stop has
		/// joined it.
		/// </summary>
		private Thread workerThread = null;
        /// <summary>
        /// Loop flag read by Run between items and between batches; a stop therefore takes effect
        /// only after the current request, delay or event handler returns.
        /// </summary>
        private bool running = false;
		/// <summary>
		/// Format code passed to every RequestItem and put on the items given to DataReceived,
		/// ItemChanged and BatchCompleted; items given to ErrorOccurred carry 0 instead.
		/// </summary>
		public uint Format = 1; // default value
        /// <summary>
        /// Per-request timeout passed to RequestItem along with Format.
        /// </summary>
        public uint TimeoutMs = 30000; // default value
        // default value
        private int itemDelay = 100;
        private int batchDelay = 500;
        /// <summary>
        /// Pending batches. A batch stays at index 0 while it is worked and is removed only if it
        /// finishes with running still set, so a batch cut short by Stop is run again from its
        /// first item after the next Start.
        /// </summary>
        private System.Collections.ArrayList queue = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList());

		public delegate void DataReceivedHandler(object sender, string service, string topic, string item, uint fmt, Byte[] data);
        public event DdeConnection.DataReceivedHandler DataReceived;
		public delegate void ItemChangedHandler(object sender, DdeItem Did);
        public event DdeConnection.ItemChangedHandler ItemChanged;
		public delegate void BatchCompletedHandler(object sender, DdeItemCollection Didl);
        public event DdeConnection.BatchCompletedHandler BatchCompleted;
		public delegate void ErrorHandler(object sender, DdeItem Did, Exception ex);
        public event DdeConnection.ErrorHandler ErrorOccurred;

		public DdeConnection() {}

        /// <summary>
        /// Pause after each successful item, taken while the queue lock is held; a negative value
        /// throws, and 0 skips the sleep because Run checks for a value above 0.
        /// </summary>
        public int ItemDelayMs {
            get { return itemDelay; }
            set {
                if (value < 0) {
                    throw new Exception("0以上の値を設定して下さい。");
                }
                else {
                    itemDelay = value;
                }
            }
        }

        /// <summary>
        /// Idle pause between checks once the queue is drained; batches already queued run back to
        /// back without it. Uses the same validation as ItemDelayMs.
        /// </summary>
        public int BatchDelayMs {
            get { return batchDelay; }
            set {
                if (value < 0) {
                    throw new Exception("0以上の値を設定して下さい。");
                }
                else {
                    batchDelay = value;
                }
            }
        }

		/// <summary>
		/// The queue receives a new DdeItemCollection built from Did, never the Did instance
		/// itself.
		/// </summary>
		public void AddBatch(DdeItemCollection Did) {
            // DidL 内容が参照型なので、強制的に値渡しとする。
            this.queue.Add(new DdeItemCollection(Did));
		}

		/// <summary>
		/// Wraps one item in its own single-item batch, so that item gets a full attach, request
		/// and release cycle and its own BatchCompleted event.
		/// </summary>
		public void AddItem(DdeItem Did) {
            DdeItemCollection cdbl = new DdeItemCollection();
            cdbl.Add(Did);
            this.queue.Add(cdbl);
		}

		/// <summary>
		/// Builds the one-item batch from names; it is handled exactly like the DdeItem overload.
		/// </summary>
		public void AddItem(string service, string topic, string item) {
            DdeItemCollection cdbl = new DdeItemCollection();
            cdbl.Add(service, topic, item);
            this.queue.Add(cdbl);
		}

		/// <summary>
		/// Stop runs first so that a restart never leaves two workers reading the same queue;
		/// running is set before the thread starts so that Run does not see false and exit at once.
		/// </summary>
		public void Start() {
            this.Stop();
            workerThread = new Thread(new ThreadStart(Run));
            running = true;
            workerThread.Start();
		}

		/// <summary>
		/// データ獲得スレッドの停止はこのメソッドで行う。
		/// </summary>
		public void Stop() {
            // Join blocks the caller until Run returns. Event handlers run on the worker thread
            // itself, so calling Stop from a handler would wait forever.
            if (workerThread == null) {
                return;
            }
            running = false;
            workerThread.Join();
            workerThread = null;
		}

		/// <summary>
		/// If the client manager cannot be obtained, the failure is reported once through
		/// ErrorOccurred with a null item, and the thread ends without touching the queue.
		/// </summary>
		private void Run() {
            DdeClientManager dsInstance = null;
            try {
                dsInstance = DdeClientManager.GetInstance();
            }
            catch (Exception ex) {
                if (this.ErrorOccurred != null) {
                    this.ErrorOccurred(this, null, ex);
                }
                return;
            }
            while (running) {
                // Drains every queued batch before the idle sleep. All events below are raised on
                // this worker thread.
                while ((this.queue.Count > 0) && running) {
                    DdeItemCollection __DidLInstance = (this.queue[0] as DdeItemCollection);
                    DdeItemCollection result = new DdeItemCollection(__DidLInstance.Name);
                    // serBuf and topBuf hold the service and topic the current client is attached
                    // to; once cleared, the next item calls GetClient or RegisterTopic again.
                    String serBuf = "";
                    String topBuf = "";
                    DdeClient dut = null;
                    // Example: items (S1,T1,a), (S1,T1,b), (S1,T2,c), (S2,T1,d). Item a calls
                    // GetClient S1 and RegisterTopic T1. Item b is a bare request. Before c,
                    // UnregisterTopic T1 runs and c then registers T2. Before d, RemoveService S1
                    // runs and d then calls GetClient S2 and registers T1. RemoveService S2 runs
                    // after d because it is the last item.
                    for (int i = 0; running && (i < __DidLInstance.Count); i++) {
                        // Each whole item, including its event handlers and the itemDelay sleep,
                        // runs under a lock on the queue object.
                        lock (this.queue) {
                            try {
                                if (__DidLInstance[i].Service != serBuf) {
                                    dut = dsInstance.GetClient(__DidLInstance[i].Service);
                                }
                                try {
                                    if (__DidLInstance[i].Topic != topBuf) {
                                        dut.RegisterTopic(__DidLInstance[i].Topic);
                                    }
                                    // The fetched data is written back into the queued item and
                                    // also copied into the new item added to result.
                                    __DidLInstance[i].Data = dut.RequestItem(__DidLInstance[i].Topic, __DidLInstance[i].Item, this.Format, this.TimeoutMs);
                                    result.Add(new DdeItem(__DidLInstance[i].Service, __DidLInstance[i].Topic, __DidLInstance[i].Item, this.Format, __DidLInstance[i].Data));
                                    if (this.DataReceived != null) {
                                        this.DataReceived(this, __DidLInstance[i].Service, __DidLInstance[i].Topic, __DidLInstance[i].Item, this.Format, __DidLInstance[i].Data);
                                    }
                                    if (this.ItemChanged != null) {
                                        this.ItemChanged(this, new DdeItem(__DidLInstance[i].Service, __DidLInstance[i].Topic, __DidLInstance[i].Item, this.Format, __DidLInstance[i].Data));
                                    }
                                    if (this.itemDelay > 0) {
                                        System.Threading.Thread.Sleep(this.itemDelay);
                                    }
                                }
                                catch
                                {
                                    // Any failure in registering, requesting or an event handler
                                    // drops the whole service and clears both buffers, so the next
                                    // item attaches from scratch; the rethrow sends the error to
                                    // the outer catch for reporting.
                                    dsInstance.RemoveService(__DidLInstance[i].Service);
                                    serBuf = "";
                                    topBuf = "";
                                    throw;
                                }
                                serBuf = __DidLInstance[i].Service;
                                topBuf = __DidLInstance[i].Topic;
                                // Look ahead to decide what to release: a different next service
                                // drops the service, a different next topic only unregisters the
                                // topic, and the same pair keeps both attached.
                                if (i < (__DidLInstance.Count - 1)) {
                                    if (__DidLInstance[i + 1].Service != serBuf) {
                                        dsInstance.RemoveService(serBuf);
                                        serBuf = "";
                                        topBuf = "";
                                    }
                                    else if (__DidLInstance[i + 1].Topic != topBuf) {
                                        try {
                                            dut.UnregisterTopic(topBuf);
                                            topBuf = "";
                                        }
                                        catch
                                        {
                                            dsInstance.RemoveService(serBuf);
                                            serBuf = "";
                                            topBuf = "";
                                            throw;
                                        }
                                    }
                                }
                                else {
                                    // After the last item succeeds, its service is released, so no
                                    // attachment carries over into the next batch.
                                    dsInstance.RemoveService(serBuf);
                                    serBuf = "";
                                    topBuf = "";
                                }
                            }
                            catch (Exception e) {
                                // The error is reported and the loop moves on to the next item;
                                // the failed item is left out of result, and the Data it reports
                                // is whatever the queued item already held.
                                if (this.ErrorOccurred != null) {
                                    this.ErrorOccurred(this, new DdeItem(__DidLInstance[i].Service, __DidLInstance[i].Topic, __DidLInstance[i].Item, 0, __DidLInstance[i].Data), e);
                                }
                            }
                        }
                    }
                    // The batch is reported and dequeued only when no stop arrived mid-batch.
                    if (running) {
                        if (this.BatchCompleted != null) {
                            this.BatchCompleted(this, result);
                        }
                        this.queue.RemoveAt(0);
                    }
                }
                if (batchDelay > 0) {
                    System.Threading.Thread.Sleep(batchDelay);
                }
            }
            System.Diagnostics.Debug.Write("スレッド:停止");
		}
	}
}
