using System;
using System.Collections.Generic;

using NUnit;
using NUnit.Framework.Api;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;

namespace TheCalcMan.Tests
{
    /// <summary>
    /// Runs every test on this one thread, since WinForms keeps its windows on the thread that
    /// made them, and prints each failure and the count.
    /// </summary>
    internal static class Program
    {
        // NUnit redirects Console.Out while a test runs, so failures go to the real one.
        private static readonly System.IO.TextWriter Out = Console.Out;

        [STAThread()]
        private static int Main()
        {
            var runner = new NUnitTestAssemblyRunner(new DefaultTestAssemblyBuilder());
            runner.Load(typeof(Program).Assembly, new Dictionary<string, object> { { FrameworkPackageSettings.RunOnMainThread, true } });
            ITestResult result = runner.Run(new Failures(), TestFilter.Empty);
            Console.WriteLine("{0} passed, {1} failed", result.PassCount, result.FailCount);
            return result.PassCount > 0 && result.FailCount == 0 ? 0 : 1;
        }

        private sealed class Failures : ITestListener
        {
            public void TestFinished(ITestResult result)
            {
                if (!result.HasChildren && result.ResultState.Status != TestStatus.Passed)
                    Out.WriteLine("{0}: {1}\n{2}", result.FullName, result.Message, result.StackTrace);
            }

            public void TestStarted(ITest test) { }
            public void TestOutput(TestOutput output) { }
            public void SendMessage(TestMessage message) { }
        }
    }
}
