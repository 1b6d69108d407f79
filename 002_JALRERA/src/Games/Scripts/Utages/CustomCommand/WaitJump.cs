/*
 * Conditional jump command whose jump can be held back by a wait condition. The constructor parses
 * the target label and two optional boolean expressions once per row. DoCommand jumps at once when
 * the jump condition holds and the wait condition does not. Otherwise Wait is polled: it returns
 * true while the wait condition holds and, once that turns false, jumps if the jump condition then
 * holds. After a jump, _isJumped makes every later Wait return false.
 */
using System;
using Utage;
using UnityEngine;
using UtageExtensions;

namespace Games.Scripts.Utages.CustomCommand
{
    /// <summary>
    /// [WaitJump,ジャンプするラベル名,ジャンプ条件,ウェイト条件(詳細はユーザーーマニュアルのコマンド一覧を参照)]
    /// 特定のラベルにジャンプする
    /// ジャンプ時にウェイトにすることができるのでバックログを保持し続けるウェイトが出来ます。
    /// </summary>
    public class WaitJump : AdvCommand
    {
        private readonly string _jumpLabel;
        private readonly ExpressionParser _waitExp;
        private readonly ExpressionParser _jumpExp;

        /// <summary>
        /// Set by Jump and not cleared anywhere in this class.
        /// </summary>
        private bool _isJumped;

        public WaitJump(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
            _jumpLabel = ParseScenarioLabel(AdvColumnName.Arg1);
            var jumpExpString = ParseCellOptional(AdvColumnName.Arg2, string.Empty);
            var waitExpString = ParseCellOptional(AdvColumnName.WaitType, string.Empty);
            // The Arg2 cell becomes the jump condition and the WaitType cell becomes the wait
            // condition.
            CheckExp(jumpExpString, ref _jumpExp, dataManager);
            CheckExp(waitExpString, ref _waitExp, dataManager);
        }

        /// <summary>
        /// 指定ラベルにジャンプをする
        /// </summary>
        /// <param name="engine"></param>
        public override void DoCommand(AdvEngine engine)
        {
            //ジャンプ条件をみたし、ウェイト中でないかチェック
            if (IsJumping(engine.Param) && !IsWait(engine.Param))
            {
                Jump();
            }
        }

        private void Jump()
        {
            CurrentTread.JumpManager.RegistoreLabel(_jumpLabel);
            _isJumped = true; //二回目以降のウェイトに入らないようにする
        }

        /// <summary>
        /// ウェイトの指定値を見てウェイト中であるかをみる
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool IsWait(AdvParamManager param)
        {
            // An empty wait cell leaves _waitExp null, which means never wait.
            return _waitExp != null && param.CalcExpressionBoolean(_waitExp);
        }

        /// <summary>
        /// ジャンプラベルが記載されており、ジャンプ条件が未記載か満たされている場合はジャンプ中
        /// を示す
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool IsJumping(AdvParamManager param)
        {
            // An empty jump condition means jump whenever a label is given; an empty label never
            // jumps, whatever the condition.
            return !_jumpLabel.IsNullOrEmpty() && (_jumpExp == null || param.CalcExpressionBoolean(_jumpExp));
        }

        private void CheckExp(string arg, ref ExpressionParser exp, AdvSettingDataManager dataManager)
        {
            if (String.IsNullOrEmpty(arg))
            {
                exp = null;
            }
            else
            {
                exp = dataManager.DefaultParam.CreateExpressionBoolean(arg);
                // A parse error is only logged; the parser is still assigned and evaluated later.
                if (exp.ErrorMsg != null)
                {
                    Debug.LogError(ToErrorString(exp.ErrorMsg));
                }
            }
        }

        /// <summary>
        /// ウェイト条件を満たしている間はウェイトになる
        /// ＊ジャンプ済みならウェイトしない
        /// ＊ウェイトしておらずジャンプ条件を満たしていればジャンプする
        /// </summary>
        /// <param name="engine"></param>
        /// <returns></returns>
        public override bool Wait(AdvEngine engine)
        {
            if (_isJumped)
            {
                return false;
            }
            bool isWait = IsWait(engine.Param);
            // If the wait ends while the jump condition is false, no jump is registered and this
            // returns false, so the command stops waiting without jumping.
            if (!isWait && IsJumping(engine.Param))
            {
                Jump();
            }

            return isWait;
        }

        /// <summary>
        /// ジャンプ先のラベルを返す
        /// </summary>
        /// <returns></returns>
        public override string[] GetJumpLabels()
        {
            // Returns the single target label, even when it is empty.
            return new[] {_jumpLabel};
        }
    }
}
