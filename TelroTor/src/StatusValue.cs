/*
 * Defines a status enumeration whose only member is Success, valued zero.
 */
namespace TelroTor {
	public enum StatusValue { Success = 0 };
}
