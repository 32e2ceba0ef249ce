/*
 * Gender choice, with UNKNOW at 0 and so the default for unset values.
 */
using UnityEngine;

public enum Gender {
	UNKNOW,
	MALE,
	FEMALE
}
