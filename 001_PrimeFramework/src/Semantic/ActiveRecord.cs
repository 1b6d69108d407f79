/*
 * Base class for records that save and load their registered serializers as one keyed binary blob.
 * Serializers come from Saver, and a Serializer writes each one into its own byte buffer. It then
 * exports them as a count followed by key, length and bytes. Loading imports that blob and hands
 * each buffer back to the serializer with the same key. The subclass supplies the stream through
 * Saving and Loading and must invoke the action it is given. Validations run when the observable
 * is created, while the save or load itself runs on each subscription.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;

namespace PrimeFramework.Semantic
{
	[Serializable]
	public abstract class ActiveRecord<T> : IActiveRecord<T> where T : class
	{
		private const string SerializeKey = "ActiveRecord";
		
		protected List<IValidation> SaveValidations = new List<IValidation>();
		protected List<IValidation> LoadValidations = new List<IValidation>();
		private readonly Saver _saver = new Saver();
		
		protected abstract void Saving(Action<BinaryWriter> action);
		protected abstract void Loading(Action<BinaryReader> action);

		public ISaver Saver
		{
			get { return _saver; }
		}

		public IObservable<Unit> SaveAsObservable()
		{
			// This is evaluated now, not at subscribe time. An empty list passes, because All
			// returns true when there are no elements.
			var isSuccess = SaveValidations.All(validation => validation.Valid(this));

			return Observable.Create<Unit>(observer =>
			{
				if (!isSuccess)
				{
					observer.OnError(new ValidationException());
					return Disposable.Create(() => { });
				}
				
				try
				{
					Saving(Serializing);
				}
				catch (Exception e)
				{
					observer.OnError(e);
					return Disposable.Create(() => { });
				}
				
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
				return Disposable.Create(() => { });
			});
		}

		public IObservable<Unit> LoadAsObservable()
		{
			var isSuccess = LoadValidations.All(validation => validation.Valid(this));
			
			return Observable.Create<Unit>(observer =>
			{
				if (!isSuccess)
				{
					observer.OnError(new ValidationException());
					return Disposable.Create(() => { });
				}
				
				try
				{
					Loading(Deserializing);
				}
				catch (Exception e)
				{
					observer.OnError(e);
					return Disposable.Create(() => { });
				}
				
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
				return Disposable.Create(() => { });
			});
		}

		/// <summary>
		/// Skips validation and the observable wrapper and writes straight to the given writer.
		/// </summary>
		public void DebugSaving(BinaryWriter binaryWriter)
		{
			Serializing(binaryWriter);
		}
		
		public void DebugLoading(BinaryReader binaryReader)
		{
			Deserializing(binaryReader);
		}
		
		private void Serializing(BinaryWriter binaryWriter)
		{
			var serializer = new Serializer(SerializeKey)
			{
				Serializers = _saver.Serializables
			};
			serializer.Write();
			serializer.Export(binaryWriter);
		}
		
		private void Deserializing(BinaryReader binaryReader)
		{
			var serializer = new Serializer(SerializeKey, binaryReader, _saver.Serializables)
			{
				Serializers = _saver.Serializables
			};
			serializer.Read();
		}
	}
}
