/*
 * Stores the drop-speed and stone-event tuning values for free play as a Unity asset, with
 * defaults set inline and no logic of its own.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "new Free Mission Data" , menuName = "Free Mission Data" , order = 51 )]
public class FreeMissionData : ScriptableObject
{
	[Header( "떨어지는 속도 기본" )]
	public float baseDropSpeed = 3.0f;

	[Header( "떨어지는 속도 증가치" )]
	public float incDropSpeed = 3.0f;

	[Header( "떨어지는 속도 최대치" )]
	public float maxDropSpeed = 30.0f;

	[Header( "속도 올라가는 주기 ( 블럭 생성 기준  )" )]
	public int SpeedIncInterval = 7;

	[Space( 10.0f )]

	[Header( "돌 떨구기 시작되는 점수" )]
	public int StoneDropStartScore = 30;
	
	[Header( "돌 떨구기의 주기" )]
	public int StoneDropInterval = 5;

	[Space( 10.0f )]
	[Header( "돌 솟구치기 시작되는 점수" )]
	public int StoneUpStartScore = 30;

	[Header( "돌 솟구치기의 주기" )]
	public int StoneUpInterval = 5;
}
