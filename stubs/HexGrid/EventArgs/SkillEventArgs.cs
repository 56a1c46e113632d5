// Stand-in for the SkillEventArgs of the game's edited copy of the hex-grid framework (not available):
// Unit.SkillClicked, with the skill of the clicked slot.
using System;
using LorroRa;

public class SkillEventArgs : EventArgs
{
    public Skill Skill { get; private set; }

    public SkillEventArgs(Skill skill)
    {
        Skill = skill;
    }
}
