/// <summary>
/// Lists bonus goal kinds, numbered from 0 in order, with Empty last at 12.
/// </summary>
public enum BonusGoalNames
{
    ClearSand,
    ClearGrass,
    ClearDirt,

    ExploreMap,
    Jump_X,
    Sequences_X,
    Resource_X,
    FindHiddenArea,
    UseEveryPowerup,
    Cascade5,
    SequencesInRow,
    FindAllHiddenItems,
    Empty
};
