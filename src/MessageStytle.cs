/// <summary>
/// Six implicitly numbered values, from OK at zero to ALL at five.
/// </summary>
public enum MessageStytle
{
    OK ,
    CANCALE,
    OKCLOSE,
    CANCALECLOSE,
    BOTH,
    ALL,
}
