/// <summary>
/// Has no named members; any value it holds is an unnamed number.
/// </summary>
public enum eCardType
{
}
