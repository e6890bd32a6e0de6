/// <summary>
/// Enums choosing a time source (Self, Singleton, Changer) and a change direction.
/// </summary>
public enum TimeMode
{
    Self, Singleton, Changer
}
public enum TimeMatMode
{
    Self, Singleton, Changer
}
enum ChangeMode {
    Forward, Backward, None
}
enum VolumeChangerMode
{
    Forward, Backward, None
}
