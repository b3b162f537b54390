using System;

/// <summary>
/// Unity のエディタで割り当てるフィールドの印
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AttachedUnityAttribute : Attribute
{
}
