/*
 * These xUnit tests start one host on port 8732 through Program.Open and call the cache operations
 * over a net.tcp client channel. xUnit builds a new class instance for each test, so each test
 * opens its own session, and Dispose closes it. The static host stays open for the whole run. All
 * tests share one cache, so each test uses its own keys.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using MyCacheServiceHost;
using Xunit;

namespace MyCacheServiceLib.Tests
{
    public class CacheServiceTests : IDisposable
    {
        static readonly ServiceHost host = Program.Open("net.tcp://localhost:8732/CacheService");
        readonly ICacheService cache = Client();

        static ICacheService Client()
        {
            // The address comes from the host's only endpoint, the one Open added, and the client
            // binding must match the host's SecurityMode.None.
            ICacheService client = new ChannelFactory<ICacheService>(new NetTcpBinding(SecurityMode.None), host.Description.Endpoints[0].Address).CreateChannel();
            try
            {
                // The channel opens on a worker thread, so an open that hangs is dropped after ten
                // seconds. A timeout, or an IOException wrapped in AggregateException, falls
                // through to a fresh attempt. Any other exception propagates.
                if (Task.Run(() => ((IClientChannel)client).Open()).Wait(10000))
                    return client;
            }
            catch (AggregateException e) when (e.InnerException is IOException)
            {
            }
            // Mono's net.tcp listener now and then resets or loses a new connection
            return Client();
        }

        // Mono's host serves at most ten open sessions
        public void Dispose()
        {
            ((IClientChannel)cache).Close();
        }

        [Fact]
        public void AddThenGet()
        {
            cache.Add("add", "one");
            Assert.Equal("one", cache.Get("add"));
            cache.Add("add", "two");
            Assert.Equal("two", cache.Get("add"));
            Assert.Null(cache.Get("unknown"));
        }

        [Fact]
        public void Exists()
        {
            cache.Add("exists", 1);
            Assert.True(cache.Exists("exists"));
            Assert.False(cache.Exists("unknown"));
        }

        [Fact]
        public void Remove()
        {
            cache.Add("remove", "x");
            cache.Remove("remove");
            Assert.False(cache.Exists("remove"));
            cache.Remove("unknown");
        }

        [Fact]
        public void InsertExpires()
        {
            string file = Path.GetTempFileName();
            // TimeSpan.Zero leaves the sliding limit unused and DateTime.MaxValue leaves the
            // absolute one unused, so each item tests a single expiration.
            cache.Insert("absolute", "a", null, "Normal", DateTime.Now.AddSeconds(1), TimeSpan.Zero);
            cache.Insert("sliding", "s", null, "High", DateTime.MaxValue, TimeSpan.FromSeconds(1));
            cache.Insert("file", "f", file, "Low", DateTime.MaxValue, TimeSpan.Zero);
            cache.Insert("stays", "k", file + ".none", "NotRemovable", DateTime.MaxValue, TimeSpan.Zero);
            Assert.True(cache.Exists("absolute") && cache.Exists("sliding") && cache.Exists("file"));
            File.AppendAllText(file, "changed");
            Assert.False(cache.Exists("file"));
            // Sleeping 1.5 seconds outlasts both one-second limits.
            Thread.Sleep(1500);
            Assert.False(cache.Exists("absolute") || cache.Exists("sliding"));
            Assert.Equal("k", cache.Get("stays"));
            // A priority name outside the CacheItemPriority names must reach the client as a
            // fault.
            Assert.Throws<FaultException>(() => cache.Insert("bad", "b", null, "Urgent", DateTime.MaxValue, TimeSpan.Zero));
        }

        [Fact]
        public void SetLockThenReleaseLock()
        {
            Assert.True(cache.SetLock("lock"));
            Assert.False(cache.SetLock("lock"));
            cache.ReleaseLock("lock");
            Assert.True(cache.SetLock("lock"));
            int taken = 0;
            // These calls go straight to new CacheService objects in this process, not through the
            // channel. Two loops race for the same 100000 keys, and exactly one winner per key
            // gives 100000. That holds only if locks are shared across instances and taken
            // atomically.
            Parallel.For(0, 2, j => { for (int i = 0; i < 100000; i++) if (new CacheService().SetLock("race" + i)) Interlocked.Increment(ref taken); });
            Assert.Equal(100000, taken);
        }

        [Fact]
        public void SessionsShareOneCache()
        {
            ICacheService second = Client();
            cache.Add("shared", "s");
            Assert.Equal("s", second.Get("shared"));
            // A lock taken in one session is refused in the other.
            Assert.True(cache.SetLock("shared"));
            Assert.False(second.SetLock("shared"));
        }
    }
}
