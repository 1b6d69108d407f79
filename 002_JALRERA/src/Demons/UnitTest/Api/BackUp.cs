/*
 * Runs the backup API from Unity coroutine tests. Each test first waits on the Initialize step
 * from AllApiTest, then wraps the API observable with ToYieldInstruction and waits on it. The
 * results are not inspected.
 */
using System.Collections;
using _SQ.Scripts.Api;
using NUnit.Framework;
using JALRERA.Manager;
using UniRx;
using UnityEngine.TestTools;

namespace Demons.UnitTest.Api
{
    public class BackUp : AllApiTest
    {
        /// <summary>
        /// This fixed code and password go to the restore request; the add test sends the same
        /// password.
        /// </summary>
        const string BackupCode = "ZZZZZZZZZZZZZZZDEBUG";
        const string Password = "Pass123Test";

        public BackUp() { }
            
        [UnityTest]
        public IEnumerator AddBackUpAsObservable()
        {
            yield return Initialize();
            var password = Password;
            var api = Api.BackUp.AddBackUpAsObservable(password).ToYieldInstruction();
            yield return api;
        }

        [UnityTest]
        public IEnumerator RestorationBackUpAsObservable()
        {
            yield return Initialize();
            var code = BackupCode;
            var password = Password;
            var api = Api.BackUp.RestorationBackUpAsObservable(code, password).ToYieldInstruction();
            yield return api;
        }
    }
}
