/*
 * Combinable data-handling flags, plus a separate single-choice encryption type.
 */
using System;

namespace Tin {
	[Flags]
	public enum DataFlags {
		EncryptBitwise = 1 
		, SaveRaw = 2 
		, SaveBackup = 4
		, EncryptHash = 8
		, UniqueBlock = 16
	}

	public enum EncryptionType {
		Bitwise
		, Hash
		, None
	}
}
