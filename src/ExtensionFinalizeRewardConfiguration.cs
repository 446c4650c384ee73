/*
 * Extension finalize reward row: an ItemWithCount item and amount for one extension.
 */
using System;

[Serializable]
public class ExtensionFinalizeRewardConfiguration: ItemWithCount
{
	///<summary>Номер расширения</summary>
	public int extension_id; 
}
