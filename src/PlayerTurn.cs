/// <summary>
/// Two turn colours: Blue with value 0, Red with 1.
/// </summary>
public enum PlayerTurn
{
	Blue,
	Red
}
