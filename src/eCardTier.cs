/// <summary>
/// Has no named members; its values come only from int casts or default.
/// </summary>
public enum eCardTier
{
}
