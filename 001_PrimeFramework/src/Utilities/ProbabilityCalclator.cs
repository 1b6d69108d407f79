/*
 * Makes random draws with UnityEngine.Random: a true or false outcome at a given percentage, and a
 * weighted pick of one key from a dictionary of weights. The integer overloads only convert their
 * input and call the float overloads, so all of the drawing logic sits in those two methods.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PrimeFramework.Utilities
{
    public static class ProbabilityCalclator
    {
        /// <summary>
        ///     カッコの中に書いたパーセントの確率でtrueを出力するとかに使う。
        ///     使い方　//100%の確率でAAAと出力。
        ///         ProbabilityCalclator.DetectFromPercent(100);
        /// </summary>
        public static bool DetectFromPercent(int percent)
        {
            return DetectFromPercent((float) percent);
        }

        /// <summary>
        ///     カッコの中に書いたパーセントの確率でtrueを出力するとかに使う。
        ///     使い方　DetectFromPercent(0.0001f);//0.0001%の確率でAAAと出力。
        /// </summary>
        /// <param name="percent">パーセントで指定してください。0.001%とかも指定できます</param>
        /// <returns>カッコの中に書いたパーセントの確率でtrueを出力するとかに使う。</returns>
        public static bool DetectFromPercent(float percent)
        {
            //取得したパーセントの小数点以下の桁の長さを得る
            var digit = 0;
            // The invariant format keeps up to seven decimals and drops trailing zeros, so 12.5
            // gives "12.5" and a digit count of 1; a whole number has no dot and keeps 0.
            if (percent.ToString("0.#######", CultureInfo.InvariantCulture).IndexOf(".") > 0)
            {
                digit = percent.ToString("0.#######", CultureInfo.InvariantCulture).Split('.')[1].Length;
            }

            //0.01%とかの小数点以下の桁があった際の為に小数点以下の桁の長さ分のべき乗数を得る
            var pow = (int) Mathf.Pow(10, digit);
            //100を小数点以下の桁の長さに合わせて
            //パーセントの概算に使う数を作る。
            var max = 100 * pow;
            //取得したパーセントも小数点以下の桁の長さに合わせて変更して、
            //パーセントの概算に使う数を作る。
            var numerator = (int) (pow * percent);

            // Example: 12.5 gives pow 10, max 1000 and numerator 125; the integer Random.Range
            // excludes max, so 125 of the 1000 values 0 to 999 succeed, which is 12.5%. A percent
            // of 100 always succeeds and a percent of 0 never does.
            return Random.Range(0, max) < numerator;
        }

        /// <summary>
        /// Copies the integer weights into a float dictionary and hands it to the float overload.
        /// </summary>
        public static T DetermineFromDict<T>(Dictionary<T, int> targetDict)
        {
            var conv = new Dictionary<T, float>();
            foreach (var item in targetDict)
            {
                conv.Add(item.Key, item.Value);
            }

            return DetermineFromDict(conv);
        }

        public static T DetermineFromDict<T>(Dictionary<T, float> targetDict)
        {
            var total = 0f;
            foreach (var parsent in targetDict.Values)
            {
                total += parsent;
            }

            // Draws a point in [0, total] and walks the entries in dictionary order, subtracting
            // each weight until the point is used up. With weights 1 and 3 (total 4), a draw of
            // 2.5 leaves 1.5 after the first entry and -1.5 after the second, so the second key is
            // picked.
            var randomParsent = Random.Range(0f, total);
            foreach (var item in targetDict)
            {
                randomParsent -= item.Value;
                if (randomParsent <= 0f)
                {
                    return item.Key;
                }
            }

            Debug.LogError("抽選ができませんでした");
            // Reached only when no subtraction ends at or below zero; it logs an error and returns
            // the first key. An empty dictionary also ends up here, and indexing the empty key
            // list then throws.
            return new List<T>(targetDict.Keys)[0];
        }
    }
}
