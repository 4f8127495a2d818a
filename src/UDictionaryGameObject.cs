/*
 * Fixes UDictionary to string keys for GameObject, Build, Room and RoomGroup values, giving a
 * named non-generic serializable class for each.
 */
namespace VELNELIA.VALDEZO
{
	[System.Serializable]
	public sealed class UDictionaryGameObject : UDictionary<string, UnityEngine.GameObject>
	{
	}

	[System.Serializable]
	public sealed class UDictionaryBuild : UDictionary<string, Build>
	{
	}

	[System.Serializable]
	public sealed class UDictionaryRoom : UDictionary<string, Room>
	{
	}

	[System.Serializable]
	public sealed class UDictionaryRoomGroup : UDictionary<string, RoomGroup>
	{
	}
}
