/*
 * Shows native Android alert dialogs through a Java utility class, and does nothing on other
 * platforms. The simple alert passes a proxy implementing DialogInterface.OnClickListener, so a
 * button press runs the supplied C# callback. The review dialog passes no listener, and the two
 * instance methods raise the static review events when they are invoked.
 */
using System;
using UnityEngine;
using Prime31;


public class AndroidNativeDialog : AbstractManager
{
	#region events 

	public static event Action OnAskForReviewOkResponse;
	public static event Action OnAskForReviewCancelResponse;

	#endregion


	static AndroidJavaClass _plugin;

	static AndroidNativeDialog()
	{
		initialize( typeof( AndroidNativeDialog ) );
	}
	
	// This property is lazily instantiated because, in the editor on Windows, the type
	// AndroidJavaClass will be null and fail.
	static AndroidJavaClass plugin
	{
		get
		{
			// Returning null off Android means callers must check the platform themselves, as both
			// show methods do, before calling through this property.
			if( Application.platform != RuntimePlatform.Android )
				return null;

			if( _plugin == null )
				_plugin = new AndroidJavaClass( "com.eggpunch2.utils.DialogUtils" );

			return _plugin;
		}
	}

	public static void showAlertDialog( string title, string message, string buttonText, Action action = null )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		// A new listener proxy is created per dialog; a null action is allowed and makes the click
		// a no-op.
		plugin.CallStatic( "showAlertDialogOk", title, message, buttonText, new AlertDialogOnClickJavaListener( action ) );
	}

	public static void showAskForReview(string title, string message, string okButton, string cancelButton, string bundleId)
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		plugin.CallStatic( "showAlertDialogOkCancel", title, message, okButton, cancelButton );
	}




	void AskForReviewOk()
	{
		if( OnAskForReviewOkResponse != null )
		{
			OnAskForReviewOkResponse();
		}
	}
	
	
	void AskForReviewCancel()
	{
		if( OnAskForReviewCancelResponse != null )
		{
			OnAskForReviewCancelResponse();
		}
	}


	public class AlertDialogOnClickJavaListener : AndroidJavaProxy
	{
		Action callback;
		
		public AlertDialogOnClickJavaListener( Action action ) : base( "android.content.DialogInterface$OnClickListener" )
		{
			callback = action;
		}
		
		/// <summary>
		/// The Java side reaches this method by its name through the proxy, so it must keep the
		/// name and signature of onClick; the pressed-button index is ignored.
		/// </summary>
		void onClick( AndroidJavaObject dialog, int which )
		{
			if( callback != null )
				callback();
		}
	}

}
