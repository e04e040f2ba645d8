/*
 * Drives an info popup that slides to the camera centre with an elastic ease, optionally after the
 * static delay. On close it slides up ten units and removes itself. Its handlers open the credits
 * scene or external pages, or start a purchase restore. A restore subscribes to the billing
 * purchase and restore events, and these are unsubscribed when the restore reports back or the
 * popup is destroyed. While a loading popup stays open, Update force-closes it after ten seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoPopup : MonoBehaviour
{
	public static InfoPopup shared = null;
	public string closeFunction = string.Empty;
	public GameObject closeTarget;

	private bool closed;
	private List<BaseAction> m_actions = new List<BaseAction>();
	private Rect checkRect = new Rect();

	public static float delay;
	private float timer;

	private void Start()
	{
		shared = this;

		Vector3 target = Camera.main.transform.position;
		// Keeps the popup's own depth, so only x and y move to the camera centre.
		target.z = transform.position.z;

		EaseElasticOutAction action = new EaseElasticOutAction(new ActionMoveTo(gameObject, target, 1), 0.5f);
		// Move into position
		if (delay > 0.05f)
		{
			m_actions.Add(new DelayAction(action, delay));
			// The delay is static and is consumed by one popup. Resetting it makes later popups
			// open immediately unless the delay is set again.
			delay = 0;
		}
		else
			m_actions.Add(action);

	}

	void OnDestroy()
	{
		shared = null;
		Unibiller.onPurchaseCompleteEvent -= Unibiller_onPurchaseCompleteEvent;
		Unibiller.onTransactionsRestored -= Unibiller_onTransactionsRestored;
	}

	private void Update()
	{
		// Just in case..
		if(LoadingPopup.IsOpen())
		{
			// Time only accumulates while the loading popup is open, and any frame without it
			// resets the timer. The ten seconds must therefore be continuous.
			timer += Time.deltaTime;

			if(timer >= 10)
			{
				timer = 0;
				LoadingPopup.ClosePopup();
			}
		}
		else
		{
			timer = 0;
		}

		BaseAction.UpdateActionsPaused(m_actions);

		if (Input.GetKeyDown(KeyCode.Escape))
			OnCloseButton();
	}

	public void OnCloseButton()
	{
		// The closed flag makes repeated presses or Escape run the exit animation and
		// closeFunction once.
		if (closed) return;

		// Dropping pending actions stops an entry slide that is still running, so it cannot
		// compete with the exit move.
		m_actions.Clear();

		closed = true;

		Vector3 target = Camera.main.transform.position;
		target.z = transform.position.z;

		Vector3 end = target;
		end.y += 10;

		ActionSequence actions = new ActionSequence();
		actions.AddAction(new EaseSineInAction(new ActionMoveTo(gameObject, end, 0.3f)));
		actions.AddAction(new ActionRemoveSelf(gameObject));
		m_actions.Add(actions);

		// Calls the named method on closeTarget as the exit animation starts, before the popup is
		// removed.
		closeTarget.SendMessage(closeFunction);
	}

	private void OpenCredits()
	{
		Application.LoadLevel("credits");
	}

	private void OpenPrivacyPolicy()
	{
		string url = "https://games.example/privacy";

		Application.OpenURL(url);
	}

	private void RestorePurchases()
	{
		if (!Unibiller.Initialised)
		{
			// When billing is not ready, initialisation is requested and this method runs again on
			// success. On failure nothing further happens.
			Initializer.InitUnibill((UnibillState state) =>
			{
				if (state == UnibillState.SUCCESS ||
					state == UnibillState.SUCCESS_WITH_ERRORS)
				{
					RestorePurchases();
				}
			});
			return;
		}

		Unibiller.onPurchaseCompleteEvent += Unibiller_onPurchaseCompleteEvent;
		Unibiller.onTransactionsRestored += Unibiller_onTransactionsRestored;
		Unibiller.restoreTransactions();
		// Shows the loading popup, which the restore callback or Update's ten-second timeout later
		// closes.
		PopupHelper.LoadingPurchase();
	}

	void Unibiller_onTransactionsRestored(bool success)
	{
		// Unregister events before anything else..
		Unibiller.onPurchaseCompleteEvent -= Unibiller_onPurchaseCompleteEvent;
		Unibiller.onTransactionsRestored -= Unibiller_onTransactionsRestored;

		if (success)
			PopupHelper.PurchasesRestored();
		else
			PopupHelper.PurchaseFailed();

		LoadingPopup.ClosePopup();
	}

	private void ContactSupport()
	{
		string url = "https://games.example/contact-support?your-device=" + WWW.EscapeURL(VelviTix.GetDeviceIDString());

		Application.OpenURL(url);
	}

	void Unibiller_onPurchaseCompleteEvent(Unibill.PurchaseEvent obj)
	{
		Debug.Log("(restore) unibill purchase event: " + obj.PurchasedItem.Id);

		// Only UNLOCK_ALL triggers an unlock here; any other restored item is only logged.
		if (obj.PurchasedItem.Id == "UNLOCK_ALL")
		{
			ShopItemController.UnlockAll();

			// Immediately save from CloudPlayerPrefs
			CloudPlayerPrefs.Ptr().Save(false);
		}
	}
}
