/*
 * Resumes a pending in-app purchase through the SDK and records its outcome in Status from the
 * purchase events. It keeps sc.wwwAccessDummy true until a success, a cancel or a final error
 * arrives. Open attaches the handlers, and Done or the finalizer detaches them.
 */
using UnityEngine;

public class SCAPI_GallerexBankCheck : SCAPI_Base
{
	private enum STATUS {ERROR = -1,NONE,COMPLTE}

	public int Status;
	/// <summary>
	/// Stops the three handlers from being attached or detached twice, since Done and the finalizer
	/// can both detach.
	/// </summary>
	bool bRegisted=false;
	int RetryCount = 3;
	
	public SCAPI_GallerexBankCheck(){

	}
	~SCAPI_GallerexBankCheck() {
		registDelegate (false);
	}

	public override void Open()
	{
		sc = ServerClient.Instance;

		Status = (int)STATUS.NONE;

		sc.wwwAccessDummy = true;
		registDelegate(true);
		Gallerex.GALLANO.Bank.ContinuePurchase();
	}

	void registDelegate(bool bRegist){

		if (bRegist) {
						if (bRegisted == false) {
								Gallerex.GALLANO.GallerexEventManager.purchaseSuccessEvent += onComplete;
								Gallerex.GALLANO.GallerexEventManager.purchaseCancelEvent += onCancel;
								Gallerex.GALLANO.GallerexEventManager.purchaseErrorEvent += onError;
								bRegisted = true;
						}
				} else {
						if (bRegisted == true) {
								Gallerex.GALLANO.GallerexEventManager.purchaseSuccessEvent -= onComplete;
								Gallerex.GALLANO.GallerexEventManager.purchaseCancelEvent -= onCancel;
								Gallerex.GALLANO.GallerexEventManager.purchaseErrorEvent -= onError;
								bRegisted = false;
						}
				}
	}

	void onComplete( string args ) {
		Status = (int)STATUS.COMPLTE;
		sc.wwwAccessDummy = false;
	}
	void onCancel( long e ) {
		Status = (int)STATUS.COMPLTE;
		sc.wwwAccessDummy = false;
	}
	void onError( long e ) {
		if (e == Gallerex.GALLANO.ErrorCode.NETWORK_ERROR) {
			// ネットワークの問題
			RetryCount--;
			// Starting from 3, the first two network errors each resume the purchase again, and
			// the third sets ERROR.
			if(RetryCount <=0) {
				Status = (int)STATUS.ERROR;
				sc.wwwAccessDummy = false;
			} else {
				Gallerex.GALLANO.Bank.ContinuePurchase();
			}
		} else {
			Status = (int)STATUS.ERROR;
			sc.wwwAccessDummy = false;
		}
	}
	
	/// <summary>
	/// Detaches the handlers whatever Status holds and always returns true.
	/// </summary>
	public override bool Done(string res)
	{
		registDelegate (false);
		return true;
	}
}
