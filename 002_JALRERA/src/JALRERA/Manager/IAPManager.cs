/*
 * Wraps Unity IAP: initialization registers the given product identifiers per product type and
 * reports progress through a reactive state property. A purchase request opens a connecting
 * dialog, starts the store purchase and waits on a per-request subject that the store callbacks
 * later complete or fail. On iOS and Android the receipt goes to the server through the
 * authenticated API, and the transaction stays pending until that call finishes. On other
 * platforms the purchase completes at once. Initialization must succeed before buying, because
 * BuyProductID reads StoreController directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRERA.Scripts.Network;
using JALRERA.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.MiniJSON;
using JALRERA.Utility;
using UniRx;

namespace JALRERA.Manager
{
	/// <summary>
	/// アプリ内課金管理
	/// </summary>
	public class IAPManager : SingletonMonoBehaviour<IAPManager>, IStoreListener
	{
		//Google Payment key for this app
		private const string DeveloperPayload = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
		/// <summary>
		/// Static store handles set only by OnInitialized; IsInitialized needs both to be non-null.
		/// </summary>
		private static IStoreController StoreController;
		private static IExtensionProvider StoreExtensionProvider;
		/// <summary>
		/// Returned as the initialization stream; SetValueAndForceNotify is used so subscribers get
		/// a notification even when the same state is set twice, and a ReactiveProperty gives its
		/// current value to each new subscriber.
		/// </summary>
		private readonly ReactiveProperty<InitializeState> ChangeInitializeState = new ReactiveProperty<InitializeState>();

		#region エラー列挙

		public class InitializeFailureException : Exception
		{
			public InitializeState State;

			public InitializeFailureException(InitializeState state) : base(state.ToString())
			{
				State = state;
			}
		}

		public class IapValidationInvalidException : Exception
		{
		}

		public enum InitializeState
		{
			NotInitialization,
			Initializing,
			Successful,
			Failure,
		}

		/// <summary>
		/// 購入処理の失敗理由
		/// </summary>
		public enum BuyFailureReason
		{
			None,
			NotInitialization,
			Initializing,
			UnknownItem,
			NotReceiveMessage,
			NetworkUnavailable,
			NotSupported,
			Unknown,
		}

		/// <summary>
		/// 購入リクエスト失敗理由
		/// </summary>
		public class BuyFailureException : Exception
		{
			public BuyFailureReason Reason;

			public BuyFailureException(BuyFailureReason reason) : base(BuyFailureReasonMessage(reason))
			{
				Reason = reason;
			}

			/// <summary>
			/// Builds a localized message plus the reason name in small text; for example
			/// NetworkUnavailable gives the ConnectionError heading, the ConnectionConfirm line and
			/// "(NetworkUnavailable)", while UnknownItem, NotInitialization and the other unlisted
			/// reasons use the UnknownError text.
			/// </summary>
			private static string BuyFailureReasonMessage(BuyFailureReason reason)
			{
				var message = string.Empty;

				switch (reason)
				{
					case BuyFailureReason.NetworkUnavailable:
						message = "<size=56>" + $"{TMP_Extentions.ReturnTextKey("ConnectionError")}" + "</size>";
						message += "\n\n<size=46>" + $"{TMP_Extentions.ReturnTextKey("ConnectionConfirm")}" + "</size>";
						break;
					case BuyFailureReason.NotSupported:
						message = $"{TMP_Extentions.ReturnTextKey("UnsupportPurchase")}";
						break;
					case BuyFailureReason.None:
						message = string.Empty;
						break;
					case BuyFailureReason.Unknown:
						message = $"{TMP_Extentions.ReturnTextKey("UnknownError")}";
						break;
					default:
						message = $"{TMP_Extentions.ReturnTextKey("UnknownError")}";
						break;
				}

				// The reason name is appended for every reason, so None still produces a line
				// holding "(None)".
				return $"{message}\n<size=44>({reason})</size>";
			}
		}

		/// <summary>
		/// 商品購入失敗結果例外
		/// </summary>
		public class PurchaseFailureResultException : Exception
		{
			public Product Product;
			public PurchaseFailureReason Reason;

			public PurchaseFailureResultException(Product product, PurchaseFailureReason reason) :
				base(PurchaseFailureReasonMessage(reason))
			{
				this.Product = product;
				this.Reason = reason;
			}

			/// <summary>
			/// Same scheme as the buy failure message, keyed on the store's own failure reasons,
			/// with unlisted values falling back to UnknownError.
			/// </summary>
			private static string PurchaseFailureReasonMessage(PurchaseFailureReason reason)
			{
				var message = string.Empty;
				switch (reason)
				{
					case PurchaseFailureReason.DuplicateTransaction:
						message = $"{TMP_Extentions.ReturnTextKey("DuplicatePurchase")}";
						break;
					case PurchaseFailureReason.ExistingPurchasePending:
						message = $"{TMP_Extentions.ReturnTextKey("PurchasePending")}";
						break;
					case PurchaseFailureReason.PaymentDeclined:
						message = $"{TMP_Extentions.ReturnTextKey("PaymentRefused")}";
						break;
					case PurchaseFailureReason.ProductUnavailable:
					{
						message = $"{TMP_Extentions.ReturnTextKey("ProductUnavailable")}";
					}
						break;
					case PurchaseFailureReason.PurchasingUnavailable:
						message = $"{TMP_Extentions.ReturnTextKey("PurchaseUnavailable")}";
						break;
					case PurchaseFailureReason.SignatureInvalid:
						message = $"{TMP_Extentions.ReturnTextKey("InvalidSignature")}";
						break;
					case PurchaseFailureReason.UserCancelled:
						message = $"{TMP_Extentions.ReturnTextKey("PurchaseCanceled")}";
						break;
					case PurchaseFailureReason.Unknown:
						message = $"{TMP_Extentions.ReturnTextKey("UnknownError")}";
						break;
					default:
						message = $"{TMP_Extentions.ReturnTextKey("UnknownError")}";
						break;
				}

				return $"{message}\n<size=44>({reason})</size>";
			}
		}

		#endregion

		/// <summary>
		/// 初期化完了したかどうか
		/// </summary>
		private static bool IsInitialized => StoreController != null && StoreExtensionProvider != null;

		private void Start()
		{
			ChangeInitializeState.Do(state => { Debug.Log(state); });
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public static IObservable<InitializeState> InitializeAsObservable(
			List<string> consumables = null,
			List<string> nonConsumables = null,
			List<string> subscriptions = null
		)
		{
			return instance.initializeAsObservable(consumables, nonConsumables, subscriptions);
		}

		/// <summary>
		/// When the store handles already exist, the product lists are ignored and Successful is
		/// pushed at once. Otherwise the state is set to Initializing, the products are registered,
		/// and the outcome arrives later through OnInitialized or OnInitializeFailed.
		/// </summary>
		public IObservable<InitializeState> initializeAsObservable(List<string> consumables = null, List<string> nonConsumables = null, List<string> subscriptions = null)
		{
			if (IsInitialized)
			{
				ChangeInitializeState.SetValueAndForceNotify(InitializeState.Successful);
				return ChangeInitializeState;
			}

			ChangeInitializeState.SetValueAndForceNotify(InitializeState.Initializing);

			//初期化！
			var module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);
			//商品追加
			AddProduct(builder, ProductType.Consumable, consumables);
			AddProduct(builder, ProductType.NonConsumable, nonConsumables);
			AddProduct(builder, ProductType.Subscription, subscriptions);

			// Passing this as the listener is what routes the store callbacks below back to this
			// instance.
			UnityPurchasing.Initialize(this, builder);

			return ChangeInitializeState;
		}

		/// <summary>
		/// 商品追加
		/// </summary>
		private static void AddProduct(ConfigurationBuilder builder, ProductType productType, List<string> identfiers = null)
		{
			// A null or empty list registers nothing for that product type, so calling with no
			// arguments initializes the store with no products.
			if (identfiers == null || identfiers.Count == 0)
			{
				return;
			}

			// Each identifier becomes a PurchaseProduct whose four names are all that identifier,
			// so the same string serves as the Unity product ID and as each store ID.
			var products = identfiers.Select(PurchaseProduct.Create).ToList();
			products.ForEach(product =>
			{
				var ids = new IDs();
				if (!string.IsNullOrEmpty(product.UnityEditorName))
				{
					// AppStore values are turned into their member names with the "G" format,
					// which are used as the store keys in the IDs table.
					ids.Add(product.UnityEditorName, AppStore.fake.ToString("G"));
				}

				if (!string.IsNullOrEmpty(product.AppleAppStoreName))
				{
					ids.Add(product.AppleAppStoreName, AppStore.AppleAppStore.ToString("G"));
				}

				if (!string.IsNullOrEmpty(product.GooglePlayName))
				{
					ids.Add(product.UnityEditorName, AppStore.GooglePlay.ToString("G"));
				}

				builder.AddProduct(product.UnityProductId, productType, ids);
			});
		}

		/// <summary>
		/// Holds the stream of the latest purchase request only; each new request replaces it, and
		/// the store callbacks write to whichever subject is current. It is null until the first
		/// request.
		/// </summary>
		private Subject<Product> _onProductPurchase;

		private IObservable<Product> ProductPurchaseAsObservable(string productId)
		{
			// Created before the purchase starts, since the store callbacks that end this request
			// push into this field.
			_onProductPurchase = new Subject<Product>();

			//購入リクエスト
			var reason = BuyProductID(productId);
			if (reason != BuyFailureReason.None)
			{
				// A purchase that cannot start is reported as an error on the returned stream
				// instead of through the subject.
				return Observable.Throw<Product>(new BuyFailureException(reason));
			}

			return _onProductPurchase
				.AsObservable()
				.Do(product => { PurchaseLog(product, "Success"); });
		}

		/// <summary>
		/// 指定商品購入イベント発火
		/// </summary>
		/// <param name="productId"></param>
		public static IObservable<Product> BuyProductIDAsObservable(string productId)
		{
			// The connecting dialog stays open for the whole purchase. Both failure exception
			// types show their localized message in an OK dialog, and CatchIgnore then ends the
			// stream without an error. That lets DoOnCompleted dismiss the connecting dialog on
			// success and on these failures alike. Any other exception passes through without
			// dismissing it.
			return Dialog.OpenAsObservable(DialogStyle.MessageOnly, TMP_Extentions.ReturnTextKey("Connecting"))
				.SelectMany(
					dialog =>
					{
						//ダイアログ消すとアイコンが光りっぱなしになる…
						if (!Platform.IsIOS)
						{
							dialog.gameObject.SetActive(false);
						}

						return instance.ProductPurchaseAsObservable(productId)
							.CatchIgnore<Product, BuyFailureException>(
								exception =>
									Dialog.OpenAsObservable(DialogStyle.OK, exception.Message)
										.Subscribe()
							)
							.CatchIgnore<Product, PurchaseFailureResultException>(
								exception =>
								{
									PurchaseLog(exception.Product, exception.Reason.ToString("G"));
									Dialog.OpenAsObservable(DialogStyle.OK, exception.Message).Subscribe();
								})
							.DoOnCompleted(dialog.Dismiss);
					}
				);
		}

		/// <summary>
		/// 指定商品購入イベント発火
		/// </summary>
		/// <param name="productId"></param>
		public BuyFailureReason BuyProductID(string productId)
		{
			try
			{
				// Checks run in order: missing or unavailable product, then network. None is
				// returned only after the purchase has been started. Any exception becomes
				// Unknown, including the one thrown when StoreController is still null before
				// initialization.
				var product = StoreController.products.WithID(productId);
				if (product == null || product.availableToPurchase == false)
				{
					return BuyFailureReason.UnknownItem;
				}

				if (!SystemManager.HasNetworkConnection())
				{
					return BuyFailureReason.NetworkUnavailable;
				}

				// Only Android passes DeveloperPayload with the purchase; other platforms use the
				// overload without a payload.
				if (Application.platform == RuntimePlatform.Android)
				{
					StoreController.InitiatePurchase(product, DeveloperPayload);
				}
				else
				{
					StoreController.InitiatePurchase(product);
				}

				return BuyFailureReason.None;
			}
			catch (Exception)
			{
				return BuyFailureReason.Unknown;
			}
		}

		/// <summary>
		/// 初期化成功時に呼ばれる
		/// </summary>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// The handles are stored before Successful is pushed, so IsInitialized is already true
			// for subscribers reacting to that state.
			StoreController = controller;
			StoreExtensionProvider = extensions;
			ChangeInitializeState.SetValueAndForceNotify(InitializeState.Successful);
		}

		/// <summary>
		/// 初期化失敗時に呼ばれる
		/// </summary>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// The store's failure reason is dropped; subscribers only see Failure.
			ChangeInitializeState.SetValueAndForceNotify(InitializeState.Failure);
		}

		/// <summary>
		/// 商品購入成功時に呼ばれる
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			// On iOS and Android this returns Pending, so the store keeps the transaction open
			// while the server call runs. Confirmation and the subject's events happen later in
			// the server callbacks. Elsewhere the product is emitted and Complete is returned at
			// once.
			var productId = args.purchasedProduct.definition.id;
			var product = args.purchasedProduct;

			if (productId == null)
			{
				_onProductPurchase.OnError(
					new PurchaseFailureResultException(product, PurchaseFailureReason.ProductUnavailable));
				return PurchaseProcessingResult.Pending;
			}

			//iOSかAndroidならサーバーにレシート送信
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					var payload = ParseAppleReceipt(args.purchasedProduct.receipt);

					// The server call runs without being awaited, so this method returns Pending
					// before it answers. On error the transaction is still confirmed, then the
					// request fails with Unknown.
					SendReceiptAppleReceipt(productId, args.purchasedProduct.receipt)
						.AsUnitObservable()
						.DoOnError(exception =>
						{
							//ここが実行されるということはレシート検証に失敗している
							StoreController.ConfirmPendingPurchase(product);
							Debug.LogError($"Appleレシート検証失敗 e:{exception}");

							_onProductPurchase.OnError(
								new PurchaseFailureResultException(product, PurchaseFailureReason.Unknown));
						})
						.DoOnCompleted(() => OnPurchaseRedeemed(product))
						.Subscribe();
					return PurchaseProcessingResult.Pending;
				case RuntimePlatform.Android:
					string purchaseData, dataSignature;
					ParseGooglePlayReceipt(args.purchasedProduct.receipt, out purchaseData, out dataSignature);

					// Unlike the iOS branch, an error here does not confirm the transaction, so it
					// stays pending while the request fails with Unknown.
					SendReceiptAndroidReceipt(productId, args.purchasedProduct.receipt)
						.AsUnitObservable()
						.DoOnError(exception =>
						{
							Debug.LogError($"Androidレシート検証失敗 e:{exception}");

							_onProductPurchase.OnError(
								new PurchaseFailureResultException(product, PurchaseFailureReason.Unknown));
						})
						.DoOnCompleted(() => OnPurchaseRedeemed(product))
						.Subscribe();
					return PurchaseProcessingResult.Pending;
				default:
					Debug.Log("エディタから実行されたので、サーバーには送信せず完了イベントを発行");
					_onProductPurchase.OnNext(product);
					_onProductPurchase.OnCompleted();
					return PurchaseProcessingResult.Complete;
			}
		}

		/// <summary>
		/// レシートの検証が成功した時
		/// </summary>
		/// <param name="product"></param>
		private void OnPurchaseRedeemed(Product product)
		{
			// The transaction is confirmed before the product is emitted and the subject
			// completed, which ends the waiting purchase stream.
			Debug.Log($"レシート検証承認 ProductId: {product.definition.storeSpecificId}");
			StoreController.ConfirmPendingPurchase(product);
			_onProductPurchase.OnNext(product);
			_onProductPurchase.OnCompleted();
		}

		/// <summary>
		/// 商品購入失敗時に呼ばれる
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			// Nothing is pushed to the current request in this branch; every other reason fails it
			// with a PurchaseFailureResultException.
			if (failureReason == PurchaseFailureReason.DuplicateTransaction)
			{
				//年齢制限のポップアップを閉じるとここに入る
				StoreController.ConfirmPendingPurchase(product);
			}
			else
			{
				_onProductPurchase.OnError(new PurchaseFailureResultException(product, failureReason));
			}
		}

		private static void PurchaseLog(Product product, string state = "Success")
		{
			// Only a non-null product with state "Success" outside the editor is sent to
			// analytics, so the failure call made from BuyProductIDAsObservable returns here
			// without logging.
			if (Application.isEditor)
			{
				return;
			}

			if (product == null)
			{
				return;
			}

			if (state != "Success")
			{
				return;
			}

			AnalyticsManager.Purchase(product, "Dia", 1, state);
		}

		#region 購入レシート用承認処理

		[Serializable]
		public class PurchaseProduct
		{
			/// <summary>
			/// unity固有のプロダクトID
			/// </summary>
			public string UnityProductId;

			/// <summary>
			/// Unityエディタで検証する場合の文字列
			/// </summary>
			public string UnityEditorName;

			/// <summary>
			/// アップルストアの登録ID
			/// </summary>
			public string AppleAppStoreName;

			/// <summary>
			/// GooglePlayの登録ID
			/// </summary>
			public string GooglePlayName;

			/// <summary>
			/// Puts one name into all four fields, so a single identifier covers every store.
			/// </summary>
			public static PurchaseProduct Create(string name)
			{
				return new PurchaseProduct()
				{
					UnityProductId = name,
					UnityEditorName = name,
					AppleAppStoreName = name,
					GooglePlayName = name
				};
			}
		}

		/// <summary>
		/// 通信ヘルパーと端末が利用可能
		/// </summary>
		/// <returns></returns>
		private static bool HasNetworkConnection()
		{
			// True for any reachability other than NotReachable; it says nothing about whether the
			// server can be reached.
			return Application.internetReachability != NetworkReachability.NotReachable;
		}


		/// <summary>
		/// ApplePayloadからレシートを切り分ける
		/// </summary>
		private static string ParseAppleReceipt(string receipt)
		{
			// Expects the Unity IAP receipt JSON with a string Payload entry; a missing key or a
			// different type makes the lookup or cast throw.
			var contents = (Dictionary<string, object>) Json.Deserialize(receipt);
			var payload = (string) contents["Payload"];

			return payload;
		}

		/// <summary>
		/// GooglePlayのpayloadを切り分ける
		/// </summary>
		private static void ParseGooglePlayReceipt(string receipt, out string purchaseData, out string dataSignature)
		{
			// The Google payload is itself a JSON string, parsed a second time to get its json and
			// signature entries.
			var contents = (Dictionary<string, object>) Json.Deserialize(receipt);
			var payload = (string) contents["Payload"];
			var payloadDic = (Dictionary<string, object>) Json.Deserialize(payload);

			purchaseData = (string) payloadDic["json"];
			dataSignature = (string) payloadDic["signature"];
		}

		/// <summary>
		/// Appleのレシートを送信
		/// </summary>
		private static IObservable<Unit> SendReceiptAppleReceipt(string unityProductId, string receipt)
		{
			// Observable.Create defers authentication and sending until subscription, and the API
			// result, error and completion go straight to the observer. The full receipt is sent,
			// not the parsed payload.
			return Observable.Create<Unit>(
				observer =>
					ApiManager.AuthAsObservable
						.SelectMany(
							api => api.Receipt.AddDiaIosAsObservable(unityProductId,
								receipt))
						.Subscribe(observer));
		}

		/// <summary>
		/// Googleplayのレシート送信
		/// </summary>
		private static IObservable<Unit> SendReceiptAndroidReceipt(string unityProductId, string receipt)
		{
			// Same deferred pattern as the Apple sender, using the Android receipt endpoint.
			return Observable.Create<Unit>(
				observer =>
					ApiManager.AuthAsObservable
						.SelectMany(api =>
							api.Receipt.AddDiaAndroidAsObservable(unityProductId,
								receipt))
						.Subscribe(observer));
		}

		#endregion
	}
}
