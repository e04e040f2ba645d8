using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ConfirmingPurchase : MonoBehaviour
{
	public static bool active = false;

	static public ConfirmingPurchase shared = null;


	public Popup popup;

	ShopItem shop_item;

	string async_id;

	public tk2dTextMesh text;


	string originalText;

	int dotCount = 0;
	float dotTimer = 0f;

	float async_timer;
	int async_updates = 0;

	bool done = false;

	public void SetAsyncId(string id)
	{
		async_id = id;
	}

	public void SetShopItem(ShopItem item)
	{
		shop_item = item;
	}

	void Start()
	{
		shared = this;

		transform.position = transform.parent.position + new Vector3(0, 10, 0);

		if (text != null)
			originalText = text.text;

		popup = GetComponent<Popup>();

		// don't remove the popup until our purchase completes
		popup.allowRemove = false;

		active = true;
	}

	void OnDestroy()
	{
		shared = null;
		active = false;

		Popup p = shop_item.GetPopup();
		if (p != null && p.gameObject != null)
			Destroy(p.gameObject);
	}

	void Update()
	{
		if (!done)
		{
			if (text != null)
			{
				dotTimer += DeltaTime.time;

				if (dotTimer > 0.5f)
				{
					dotTimer = 0f;
					dotCount++;

					if (dotCount > 3)
						dotCount = 0;
				}

				string newText = originalText;

				for (int i = 0; i < dotCount; i++)
					newText += '.';

				text.text = newText;
			}

			if (async_id != null)
			{
				async_timer += DeltaTime.time;

				float delay = 1.5f;

				if (async_timer >= delay)
				{
					async_timer = 0f;
					StartCoroutine("CheckPayment", async_id);
					async_updates++;

					// give up after 3 minutes
					if (async_updates > 180f / delay)
						Failed(string.Empty);
				}
			}
		}
		else
			Debug.Log("done");
	}

	public IEnumerator CheckPayment(string id)
	{
		string url = "https://game-backend.example/facebook/paymentStatus?id=" + id;
		WWW www = new WWW(url);
		yield return www;
		CheckPaymentResult(www.text);
	}

	void CheckPaymentResult(string status)
	{
		try
		{
			Debug.Log("status: " + status);

			if (status == "completed")
			{
				Success();
			}
			else if (status == "failed")
			{
				Failed();
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
			Failed();
		}
	}

	public void Success()
	{
		if (!done)
		{
			done = true;

			popup.allowRemove = true;
			popup.Close();

			if (shop_item != null && !string.IsNullOrEmpty(async_id))
				shop_item.Purchase(false, string.Empty);
		}
	}

	public void Failed(string reason = "")
	{
		if (!done)
		{
			done = true;

			popup.allowRemove = true;

			text.text = Localization.GetLocalizedString("PURCHASE_FAILED");

			if (reason != string.Empty)
				text.text += ' ' + reason;
		}
	}
}
