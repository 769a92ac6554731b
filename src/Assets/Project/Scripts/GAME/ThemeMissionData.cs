/*
 * Holds per-theme tuning values that are edited as an asset in the Unity Inspector. The Header and
 * Space attributes only shape the Inspector layout, and the class stores data without any logic.
 * Stage missions are kept as an array of StageMission, so each stage can list its own mission
 * types.
 */
using UnityEngine;


[CreateAssetMenu( fileName = "new Mission Data" , menuName = "Mission Data" , order = 51 )]
public class ThemeMissionData : ScriptableObject
{
    [Header( "각 스테이지의 미션 타입 ( 점수 미션 제외 ) " )]
    public StageMission[] mission_types;

    [Space( 10.0f )]
    [Header( "돌떨구기 딜레이" )]
    public int stageAttackDelay;

    [Space( 10.0f )]
    [Header( "웨이브별 목표 점수" )]
    public int[] targetScore;

    [Space( 10.0f )]
    [Header( "배경 컬러 순서대로 입력" )]
    public Color[] bgColorList;

    [Space( 10.0f )]
    [Header( "배경 컬러 바뀌는 스테이지" )]
    public int[] bgChangeList;

    [Space( 10.0f )]
    [Header( "현재 테마에서 사용하는 블럭 아이콘" )]
    public Sprite[] blockIcon;

    [Space( 10.0f )]
    [Header( "떨어지는 속도 기본" )]
    public float baseDropSpeed = 3.0f;

    [Space( 10.0f )]
    [Header( "떨어지는 속도 증가치" )]
    public float incDropSpeed = 3.0f;

    [Space( 10.0f )]
    [Header( "떨어지는 속도 최대치" )]
    public float maxDropSpeed = 30.0f;

    [Space( 10.0f )]
    [Header( "생성 블럭에 돌섞기 딜레이 " )]
    public int mixStoneDelay = 3;

    [Space( 10.0f )]
    [Header( "블럭 파괴 미션 최소, 최댓값" )]
    public int destMissionMin = 3;
    public int destMissionMax = 7;

    [Space( 10.0f )]
    [Header( "콤보 미션의 목표 콤보 수 등장 확률" )]
    public int comboPercent2 = 35;
    public int comboPercent3 = 45;
    public int comboPercent4 = 20;

    [Space( 10.0f )]
    [Header( "블럭 한번에 3개 파괴 미션 최소, 최댓값" )]
    public int dest3MissionMin = 1;
    public int dest3MissionMax = 3;
    [Space( 10.0f )]
    [Header( "블럭 한번에 4개 파괴 미션 최소, 최댓값" )]
    public int dest4MissionMin = 1;
    public int dest4MissionMax = 3;
    [Space( 10.0f )]
    [Header( "블럭 한번에 5개 파괴 미션 최소, 최댓값" )]
    public int dest5MissionMin = 1;
    public int dest5MissionMax = 3;
    [Space( 10.0f )]
    [Header( "블럭 한번에 6개 파괴 미션 최소, 최댓값" )]
    public int dest6MissionMin = 1;
    public int dest6MissionMax = 1;
    

    [Space( 10.0f )]
    [Header( "시간 제한 미션 최소, 최댓값" )]
    public int timeMissionMin = 10;
    public int timeMissionMax = 15;


    [Header( "시간미션의 총 시간 = 미션 갯수 * 랜덤 시간 * 아래 비율 " )]
    public float timeMissionRatio = 1f;
}

/// <summary>
/// Unity does not serialize jagged arrays, so this wrapper lets each stage hold its own array of
/// mission types.
/// </summary>
[System.Serializable]
public class StageMission
{
    public Mission.MISSION_TYPE[] mission;

}
