/*
 * Numbers the SKError codes from Unknown (0) to StoreProductNotAvailable (5).
 */
using UnityEngine;


public enum SKError {
	Unknown							= 0,
	ClientInvalid					= 1,
	PaymentCancelled				= 2,
	PaymentInvalid					= 3,
	PaymentNotAllowed 				= 4,
	StoreProductNotAvailable		= 5,
};
