/*
 * Generic finite state machine driven by enum values. Fsm converts each TEnum value to an int and
 * uses it as an index into StateList. It forwards state changes and per-frame updates to a
 * StateMachine, which ends the old state before starting the new one.
 */
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace PrimeFramework.Statement.Fsm
{
	/// <summary>
	/// <para>DSL用ステートマシン。</para>
	/// </summary>
	public abstract class Fsm<T, TEnum> where T : class where TEnum : IConvertible
	{
		public List<State<T>> StateList = new List<State<T>>();
		protected StateMachine<T> stateMachine = new StateMachine<T>();
		
		protected Fsm()
		{
			
		}
		
		/// <summary>
		/// <para>状態を変更します。</para>
		/// </summary>
		/// <param name="state"></param>
		public virtual void ChangeState(TEnum state)
		{
			// A subclass may set stateMachine to null, which turns these calls into no-ops.
			if (stateMachine == null)
			{
				return;
			}
			// StateList order must follow the enum's numeric values. With Idle = 0 and Run = 1,
			// Run selects StateList[1], and a value past the end of the list throws.
			stateMachine.ChangeState(StateList[state.ToInt32(null)]);	
		}

		/// <summary>
		/// <para>現在の状態か否か</para>
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		public virtual bool IsCurrentState(TEnum state)
		{
			if (stateMachine == null)
			{
				return false;		
			}
			return stateMachine.CurrentState == StateList[state.ToInt32(null)];
		}
		
		/// <summary>
		/// <para>Updateに展開してください。</para>
		/// </summary>
		public virtual void Update()
		{
			if (stateMachine == null)
			{
				return;
			}
			stateMachine.Update();
		}
	}

	public abstract class State<T>
	{
		private T _owner;
		
		protected State(T owner)
		{
			_owner = owner;
		}

		public virtual void OnStart()
		{
			
		}
		
		public virtual void OnUpdate()
		{
			
		}
		
		public virtual void OnEnd()
		{
			
		}
	}
	
	/// <summary>
	/// ステートマシン。
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class StateMachine<T>
	{
		public StateMachine()
		{
			CurrentState = null;
		}
		
		public State<T> CurrentState { get; private set; }
		
		/// <summary>
		/// ステートを変更する
		/// </summary>
		/// <param name="state"></param>
		public void ChangeState(State<T> state)
		{
			if (CurrentState != null)
			{
				CurrentState.OnEnd();
			}
			
			// Changing to the current state again still runs its OnEnd and OnStart. Passing a null
			// state throws at OnStart.
			CurrentState = state;
			CurrentState.OnStart();
		}

		/// <summary>
		/// Updateに張り付けて、ゲームループから呼び出してください。
		/// </summary>
		public void Update()
		{
			if (CurrentState != null)
			{
				CurrentState.OnUpdate();
			}			
		}
	}
}
