/*
 * Delivers string messages in process by queue name. Each registered receiver gets its own
 * unbounded queue and a background task that hands its messages to it one at a time, in arrival
 * order. A lock on the shared list guards the lookup of processors by queue name. A receiver must
 * be initialized before anything is sent to its queue, or those messages are dropped.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torvorix.Communication.Core.Communication;

namespace Torvorix.Communication.Local
{
	public class LocalWire
	{
        private readonly List<ReceiverProcessor> _receivers = new List<ReceiverProcessor>();

		public void SendMessage(string queueName, string message)
		{
			lock (this._receivers)
			{
				// Messages for a queue with no registered receiver are silently discarded.
				var receiver = this._receivers.FirstOrDefault(c => c.Receiver.QueueName == queueName);
				if (receiver == null) 
					return;
				receiver.ProcessMessage(message);
			}
		}

		public void InitializeReceiver(IMessageReceiver messageReceiver)
		{
			lock (this._receivers)
			{
				// Only the first receiver for a queue name is kept, and later ones are ignored.
				// The cast throws for receivers of any other type.
				if (this._receivers.Any(c => c.Receiver.QueueName == messageReceiver.QueueName))
					return;
				var processor = new ReceiverProcessor()
				{
					Receiver = (MessageLocalReceiver) messageReceiver
				};
				this._receivers.Add(processor);
				processor.StartProcessing();
			}
		}

		public void DisposeReceiver(IMessageReceiver messageReceiver)
		{
			lock (this._receivers)
			{
				// Matched by reference, not by queue name.
				var processor = this._receivers.FirstOrDefault(c => c.Receiver == messageReceiver);
				if (processor == null)
					return;
				this._receivers.Remove(processor);
				processor.Dispose();
			}
		}

		private class ReceiverProcessor
		{
			private readonly BlockingCollection<string> _messages = new BlockingCollection<string>();
			private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
			private Task _processingTask;

			public MessageLocalReceiver Receiver
			{
				get;
				set;
			}

			public void ProcessMessage(string message)
			{
				this._messages.Add(message);
			}

			public void StartProcessing()
			{
				this._processingTask = Task.Factory.StartNew(() =>
				{
				    while (true)
				    {
					    // Blocks until a message arrives. After Cancel it throws
					    // OperationCanceledException, which ends the task.
					    var message = this._messages.Take(this._tokenSource.Token);
						if(message != null)
					        this.Receiver.ProcessReceivedMessage(message);
				        if (this._tokenSource.Token.IsCancellationRequested)
				            break;
				    }
				});
			}

			public void Dispose()
			{
				this._tokenSource.Cancel();
				// Released once the processing loop has ended, so it never reads them disposed.
				this._processingTask.ContinueWith(t =>
				{
					this._messages.Dispose();
					this._tokenSource.Dispose();
				});
			}
		}
	}
}
