/*
 * Describes one stage mission. SetMission stores the targets and builds a display title from a
 * format chosen by type. UIUpdate later reuses that same format with the live checker count and
 * pushes progress to the attached MissionItem. The count and time fields hold different targets
 * per type, so check the type before reading them.
 */
using UnityEngine;

public class Mission
{

    /// <summary>
    /// The one-shot values sit above every other member (201–204), so a check of &gt;=
    /// COLOR_DEST_ONE_SHOT_3 matches all four of them and nothing else.
    /// </summary>
    public enum MISSION_TYPE
    {
        NONE = -1,
        SCORE = 0,
        TIME_ATTACK, 
        COMBO,
        STONE_BLOCK,
        COLOR_DEST = 101,
        COLOR_DEST_ONE_SHOT_3 = 201,
        COLOR_DEST_ONE_SHOT_4 = 202,
        COLOR_DEST_ONE_SHOT_5 = 203,
        COLOR_DEST_ONE_SHOT_6 = 204
    }

    public Block.COLOR color;
    public int count;
    public int checker;
    public int time;
    public string title;
    public bool clear = false;
    public MISSION_TYPE type = MISSION_TYPE.SCORE;
    public MissionItem UI;
    public Sprite icon;

    private string titleForm;
    public string realName;

    public Mission( Block.COLOR color , int count , int time , MISSION_TYPE type , Sprite icon )
    {
        SetMission( color , count , time , type , icon );
    }

    public Mission() { }

    /// <summary>
    /// SetMission must have run and UI must be assigned before this is called. Only COMBO,
    /// COLOR_DEST and the one-shot types push progress here.
    /// </summary>
    public void UIUpdate()
    {
        if( type == MISSION_TYPE.COMBO )
            UI.SetProgress( checker , time , string.Format( titleForm , count -1 ) );

        if( type == MISSION_TYPE.COLOR_DEST )
            UI.SetProgress( checker , count , string.Format( titleForm , checker , count ) );
        else if( type >= MISSION_TYPE.COLOR_DEST_ONE_SHOT_3)
            UI.SetProgress( checker , time , string.Format( titleForm , checker , time ) );           
    }

    public void SetMission( Block.COLOR color , int count , int time , MISSION_TYPE type , Sprite icon )
    {
        this.color = color;
        this.count = count;
        this.time = time;
        this.type = type;
        this.icon = icon;

        // Only TIME_ATTACK starts out cleared. Checker restarts at 0, so a reused Mission shows no
        // progress.
        clear = type == MISSION_TYPE.TIME_ATTACK;
        checker = 0;

        if( type == MISSION_TYPE.SCORE )
        {
            titleForm = "+{0}";
            // A count of 5 gives the title "+50".
            title = string.Format( titleForm , count * 10 );
        }
        else if( type == MISSION_TYPE.COMBO )
        {
            titleForm = "{0}";
            title = string.Format( titleForm , count -1);
        }
        else if( type == MISSION_TYPE.TIME_ATTACK )
        {
            titleForm = "time attack";
            title = string.Format( titleForm , time );
        }
        else if( type == MISSION_TYPE.COLOR_DEST )
        {
            titleForm = "{0}/{1}";
            title = string.Format( titleForm , checker , count );
        }
        else if( type >= MISSION_TYPE.COLOR_DEST_ONE_SHOT_3)
        {
            titleForm = "{0}/{1}";
            // One-shot missions keep their target in time, so a time of 3 gives "0/3".
            title = string.Format( titleForm , checker , time );
        }
    }
}
