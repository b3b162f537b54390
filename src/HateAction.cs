/// <summary>
/// Three actions with implicit values 0 to 2: UseSkill, Suicide, and SuicideAfterUseSkill.
/// </summary>
public enum HateAction
{
    UseSkill,
    Suicide,
    SuicideAfterUseSkill,    
}
