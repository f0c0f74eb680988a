/// <summary> CharacterInfoPanel 的分頁 </summary>
public enum ECharacterInfoPage { Character, TeamUp, Cosplay, Fragment }
