/// <summary>
/// Callback taking two characters and returning nothing; either may be passed.
/// </summary>
public delegate void CallFunctionOnTurn(BaseClass character, BaseClass secondaryCharacter);
