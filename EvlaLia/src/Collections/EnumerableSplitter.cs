using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace EvlaLia.Collections
{
    /// <summary>
    /// Feeds one pass over a source to several consumers on other threads. Each consumer takes its
    /// sequence from GetEnumerator before Split runs; Split then reads the source once and hands
    /// every item to every sequence. Each sequence buffers a bounded number of items, so a slow
    /// consumer holds the pass back rather than letting the buffers grow.
    /// </summary>
    public class EnumerableSplitter<T> : IDisposable
    {
        private const int BufferSize = 4096;

        private readonly IEnumerable<T> Source;
        private readonly List<Consumer> Consumers = new List<Consumer>();

        private class Consumer
        {
            public readonly BlockingCollection<T> Items = new BlockingCollection<T>(BufferSize);
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();
        }

        public EnumerableSplitter(IEnumerable<T> source)
        {
            Source = source;
        }

        /// <summary>
        /// A new consumer sequence. It yields the source's items as Split reads them and ends with
        /// the source. A consumer that stops early is left out of the rest of the pass.
        /// </summary>
        public IEnumerable<T> GetEnumerator()
        {
            var consumer = new Consumer();
            lock (Consumers) Consumers.Add(consumer);
            return Consume(consumer);
        }

        private static IEnumerable<T> Consume(Consumer consumer)
        {
            try
            {
                foreach (var item in consumer.Items.GetConsumingEnumerable()) yield return item;
            }
            finally
            {
                consumer.Finished.Set();
            }
        }

        /// <summary>
        /// Makes the single pass, then waits until every consumer has finished its sequence.
        /// </summary>
        public void Split()
        {
            Consumer[] consumers;
            lock (Consumers) consumers = Consumers.ToArray();
            try
            {
                foreach (var item in Source)
                {
                    foreach (var consumer in consumers)
                    {
                        // A full buffer is retried until there is room or the consumer has stopped.
                        while (!consumer.Finished.IsSet && !consumer.Items.TryAdd(item, 100))
                        {
                        }
                    }
                }
            }
            finally
            {
                foreach (var consumer in consumers) consumer.Items.CompleteAdding();
            }
            foreach (var consumer in consumers) consumer.Finished.Wait();
        }

        /// <summary>
        /// Ends every sequence, so consumers never wait for a pass that will not come.
        /// </summary>
        public void Dispose()
        {
            lock (Consumers)
            {
                foreach (var consumer in Consumers)
                {
                    if (!consumer.Items.IsAddingCompleted) consumer.Items.CompleteAdding();
                }
            }
        }
    }
}
