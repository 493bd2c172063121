/*
 * Applies per-channel login settings from the "channelConfig" text resource when it wakes. It
 * hides itself and its listed views when the "SHOW_MAINHALL" event fires.
 */
using System;
using UnityEngine;

/// <summary>
/// 主要是登陆界面的一些方便修改的参数
/// </summary>
public class LoginConfig : MonoBehaviour
{

	public UISprite iconSprite;

	public UILabel descrbeLabel;

	public GameObject[] view;

	private void Awake()
	{
		AddListener();
		SetChannelConfig();
	}

	public void OnDestroy()
	{
		RemoveListener();
	}

	private void AddListener()
	{
		Messenger.AddListener("SHOW_MAINHALL", GoToMainHall);
	}

	private void RemoveListener()
	{
		Messenger.RemoveListener("SHOW_MAINHALL", GoToMainHall);
	}


	#region event

	private void GoToMainHall()
	{
		NGUITools.SetActive(this.gameObject, false);

		if (view != null && view.Length > 0)
		{
			foreach (var item in view)
			{
				NGUITools.SetActive(item.gameObject, false);
			}
		}
	}

	#endregion

	/// <summary>
	/// 这个是需要每个渠道重新配置，不同平台不同渠道不一样
	/// </summary>
	protected void SetChannelConfig()
	{
		try
		{
			TextAsset text = Resources.Load<TextAsset>("channelConfig");

			if (text != null)
			{
				ixmedor.ChannelConfig config = JsonUtility.FromJson<ixmedor.ChannelConfig>(text.text);
				if (config != null)
				{
					if (!string.IsNullOrEmpty(config.loginDescr) && descrbeLabel)
					{
						// Descriptions of 10 characters or fewer clear the label instead of
						// showing it.
						if (config.loginDescr.Length > 10)
						{
							this.descrbeLabel.text = config.loginDescr;
						}
						else
						{
							this.descrbeLabel.text = string.Empty;
						}
					}

					if (!string.IsNullOrEmpty(config.logoSpriteName) && iconSprite)
					{
						iconSprite.spriteName = config.logoSpriteName;
						// Resizes the sprite to the new sprite's pixel size.
						NGUITools.MakePixelPerfect(this.iconSprite.transform);
					}
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}
}
