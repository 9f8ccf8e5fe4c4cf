using System;
using System.Collections.Generic;
using System.Threading;
using Peldatro.NVR;
using Xunit;

namespace Peldatro.Tests.NVR
{
    /// <summary>
    /// Test-only NVR finder plug-in: NVRProvider finds it in Peldatro.Tests.dll beside the program and runs it.
    /// It reports the answers the test leaves in the AppDomain data (none in other tests).
    /// </summary>
    public class TestNVRFinder : NVRBaseFinder
    {
        public override List<NVRSearchInfo> SyncFind(uint searchTimeOut)
        {
            base.SyncFind(searchTimeOut);
            foreach (var answer in AppDomain.CurrentDomain.GetData(NVRProviderTests.AnswersKey) as NVRSearchInfo[] ?? new NVRSearchInfo[0])
                OnDeviceFound(answer);
            OnSearchComplete();
            return deviceList;
        }
    }

    public class NVRProviderTests
    {
        public const string AnswersKey = "Peldatro.Tests.NVR.Answers";

        private static NVRSearchInfo Answer(string ip, byte lastMacByte) =>
            new NVRSearchInfo { IPAddress = ip, Model = "BDR16V", MacAddress = new byte[] { 0, 0x1A, 0x2B, 0x3C, 0x4D, lastMacByte } };

        [Fact]
        public void AsyncFindReportsEachRecorderOnceThenCompletes()
        {
            // The same recorder answers twice (two host interfaces), another one once.
            AppDomain.CurrentDomain.SetData(AnswersKey, new[] { Answer("127.0.0.2", 1), Answer("127.0.0.2", 1), Answer("127.0.0.3", 2) });
            var found = new List<string>();
            var completed = new ManualResetEventSlim();
            DeviceFoundDelegate onFound = info => { lock (found) found.Add(info.IPAddress); };
            Action onCompleted = completed.Set;
            NVRProvider.DeviceFound += onFound;
            NVRProvider.SearchCompleted += onCompleted;
            try
            {
                // A search that another test's background search began may still run (up to its 30 s): AsyncFind
                // then adds none of its own and the completion is that search's, so search once more. AsyncFind is
                // refused until the ending search has cleared its flag, which it does after its completion: ask again.
                for (int attempt = 0; attempt < 2 && found.Count == 0; attempt++)
                {
                    completed.Reset();
                    DateTime until = DateTime.Now.AddSeconds(40);
                    do NVRProvider.AsyncFind(500);
                    while (!completed.Wait(1000) && DateTime.Now < until);
                    Assert.True(completed.IsSet);
                }
                found.Sort();
                Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, found);
            }
            finally
            {
                NVRProvider.DeviceFound -= onFound;
                NVRProvider.SearchCompleted -= onCompleted;
                AppDomain.CurrentDomain.SetData(AnswersKey, null);
            }
        }
    }
}
