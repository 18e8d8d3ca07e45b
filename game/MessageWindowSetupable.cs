using System;
using UnityEngine;

/// <summary>
/// Contents of the SceneManager's modal windows: a title, a message and one or two answers. An answer
/// closes the window and then runs its action.
/// </summary>
public class MessageWindowSetupable : WindowSetupable
{
	[SerializeField] private TextMesh title;
	[SerializeField] private TextMesh text;
	[SerializeField] private ButtonEvent buttonOk;
	[SerializeField] private TextMesh okCaption;
	[SerializeField] private ButtonEvent buttonCancel;
	[SerializeField] private TextMesh cancelCaption;

	private Action onOk;
	private Action onCancel;

	/// <summary>
	/// Without a cancel caption the cancel button is hidden.
	/// </summary>
	public void SetUp(WindowBase window, string title, string text, string ok, string cancel, Action onOk, Action onCancel)
	{
		SetUp(window);
		this.title.text = title;
		this.text.text = text;
		okCaption.text = ok;
		this.onOk = onOk;
		this.onCancel = onCancel;
		buttonOk.OnButtonClicked += OkClicked;

		buttonCancel.gameObject.SetActive(cancel != null);
		if (cancel != null)
		{
			cancelCaption.text = cancel;
			buttonCancel.OnButtonClicked += CancelClicked;
		}
	}

	void OkClicked(ButtonEvent button)
	{
		Answer(onOk);
	}

	void CancelClicked(ButtonEvent button)
	{
		Answer(onCancel);
	}

	void Answer(Action action)
	{
		buttonOk.OnButtonClicked -= OkClicked;
		buttonCancel.OnButtonClicked -= CancelClicked;
		window.Hide();
		if (action != null)
		{
			action();
		}
	}
}
