// Stand-in for Unity's test runner (UnityEngine.TestTools): a [UnityTest] method is a coroutine
// that runs across frames of the host's loop; MonoBehaviourTest<T> waits for a test component.
using System;
using System.Collections;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Builders;
using NUnit.Framework.Internal.Commands;
using UnityEngine.Hosting;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : NUnitAttribute, ISimpleTestBuilder, IImplyFixture, IWrapTestMethod
    {
        /// <summary>Game seconds a test may run before it fails.</summary>
        public const float Timeout = 180f;

        public TestMethod BuildFrom(IMethodInfo method, Test suite)
            => new NUnitTestCaseBuilder().BuildTestMethod(method, suite, new TestCaseParameters { ExpectedResult = new object() });

        public TestCommand Wrap(TestCommand command) => new CoroutineCommand(command.Test);

        private sealed class CoroutineCommand : TestCommand
        {
            public CoroutineCommand(Test test) : base(test) { }

            public override TestResult Execute(TestExecutionContext context)
            {
                // an exception in the coroutine (a failed assertion among them) fails the test
                string exception = null;
                LogCallback record = (condition, stackTrace, type) =>
                {
                    // Only a logged exception fails the test in this stub; Unity's test runner
                    // also fails a test on any Debug.LogError or failed assert that LogAssert does
                    // not expect.
                    if (type == LogType.Exception && exception == null) exception = condition + "\n" + stackTrace;
                };
                Application.logMessageReceived += record;
                try
                {
                    var routine = (IEnumerator)((TestMethod)Test).Method.Invoke(context.TestObject, ((TestMethod)Test).Arguments);
                    var runner = new GameObject("Code-based tests runner").AddComponent<CoroutineRunner>();
                    var coroutine = runner.StartCoroutine(routine);
                    var finished = PlayerLoop.RunUntil(() => coroutine.IsDone || exception != null, Timeout);
                    Object.DestroyImmediate(runner.gameObject);
                    if (exception != null) context.CurrentResult.SetResult(ResultState.Failure, exception);
                    else if (finished) context.CurrentResult.SetResult(ResultState.Success);
                    else context.CurrentResult.SetResult(ResultState.Failure, $"the test did not end within {Timeout} s of game time");
                }
                finally
                {
                    Application.logMessageReceived -= record;
                }
                return context.CurrentResult;
            }
        }

        private sealed class CoroutineRunner : MonoBehaviour
        {
        }
    }

    public interface IMonoBehaviourTest
    {
        bool IsTestFinished { get; }
    }

    /// <summary>Creates an object carrying T and waits until T says the test is finished.</summary>
    public class MonoBehaviourTest<T> : CustomYieldInstruction where T : MonoBehaviour, IMonoBehaviourTest
    {
        public T component { get; }

        public GameObject gameObject => component.gameObject;

        public MonoBehaviourTest(bool dontDestroyOnLoad = true)
        {
            var go = new GameObject("MonoBehaviourTest: " + typeof(T).FullName);
            component = go.AddComponent<T>();
            if (dontDestroyOnLoad) Object.DontDestroyOnLoad(go);
        }

        public override bool keepWaiting => !component.IsTestFinished;
    }
}
