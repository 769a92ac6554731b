using UnityEngine;
using System.Collections.Generic;
using Pritavel.SocialUtility;
using UnityEngine.SceneManagement;
using System.Collections;
using Pritavel.ADxEvent;

public class IngameManager : MonoBehaviour
{
	public const int MATCH_NUMBER = 3;

	#region 인게임 상수 설정
    [Header("튜토리얼 꺼지는 스테이지")]
	public int tutorialEndStage = 1;

    [Space(10)]
    [Header("튜토리얼 오브젝트")]
    public GameObject[] tutorialObj;

    [Space(10)]
    public int CurStageCount = 1;

    [Space(10)]
    [Header("미션 완료 후 다음 웨이브 시작 전 딜레이")]
    public float nextWaveDelay = 1;

    [Space(10)]
    [Header("각 스테이지의 블록 드랍 스피드")]
    public float[] stageDropSpeed;

    [Space(10)]
    [Header("파괴 갯수 설정")]
    public int DestroyAllCount = 6;         //ALL클리어
    public int DestroyDoubleLine = 5;          //트리플 매치
    public int DestroyLineCount = 4;            //트리플 매치

    [Space(10)]
    [Header("전체 맵의 높이")]
    public int Height = 25;                 // 4차원 월드맵(1-1~14-5)이 다 들어갈 전체 맵의 높이
    [Header("바닥이 회전하는 속도")]
    public float RotationSpeed = 1;            // 카메라가 돌아가는 속도
    [Header("블럭이 떨어지는 시작 지점.")]
    public int DropPointY = 12;             // 추후 연출을 위해 (1,1) 지점으로부터 시작함.
    [Header("게임 오버가 되는 리미트 지점")]
    public int LimitHeight = 10;            // 이 지점보다 블럭이 높으면 게임오버(+4)

    [Space(10)]
    [Header("블럭이 떨어지는 속도")]
    public float DropSpeed = 3.0f;          // 블럭이 떨어지는 속도
    [Space(10)]
    [Header("블럭이 파괴되는 속도")]
    public float DestroySpeed = 0.2f;           // 블럭이 파괴되는 속도
    [Header("블럭 파괴 이후 공중에 남은 블럭들이 떨어지는 속도")]
    public float AfterDropSpeed = 5.0f;          // 공중에 떠서 남은 블럭들이 떨어지는 속도.(저번 Speed 속도보다는 살짝 빠르게.)
    [Header("즉시 블럭을 떨어뜨리는 스피드")]
    public float ImmediateDropSpeed = 50f;         //<-> SlowDropSpeed

    [Space(10)]
    [Header("낙하속도가 증가하게 되는 블럭의 1 웨이브 갯수")]
    public int WaveBlockNumber = 15;             // 블럭이 몇 개씩 설치되면 웨이브 성립하는지
    [Header("카메라가 더 멀리서 비추는 기준 높이")]
    public int CameraBackHeight = 9;            // 일정 높이가 넘어가면 카메라가 백드롭
    [Header("카메라가 시야전환 될 때 걸리는 시간")]
    public float CameraMoveTime = 1.0f;           // 카메라가 백드롭-포워드로 이동하는 시간
    [Header("천천히 블럭이 떨어지는 시간")]
    public float DropDelay = 1.0f;        // 천천히 블럭이 떨어질때 걸리는 Delay
    [Header("천천히 블럭이 떨어질때 속도")]
    public float SlowDropSpeed = 1.0f;        // 천천히 블럭이 떨어질 때 속도
    [Header("특수 블럭을 떨어뜨리는 웨이브")]
    public int SpecialBlockWave = 4;            // 몇 웨이브마다 특수 블럭 유도(5자리를 1개만 체크함.)
    [Header("공격받았을 때의 드롭 속도")]
    public float AttackDropSpeed = 30.0f;       // 특수 블럭 공격 받았을 때 드롭 속도
    [Header("2개, 4개짜리 블럭이 나올 확률")]
    public int DifferentBlockAppear = 30;             // %

    [Header("매치에 따른 스코어 숫자의 색상")]
    public Color ScoreThree;//3Match color
    public Color ScoreFour;//4Match color
    public Color ScoreFive;//5Match color
    public Color ScoreSix;//6Match color
    public Color ComboTextColor;
    public Color LineClearColor;

    [Space(10)]
    [Header("4개 매치시에 색상을 변환시키는 비율")]
    [Range(0, 1)]
    public float FourMatchColorChange = 0.1f;
    [Header("5개 매치시에 색상을 변환시키는 비율")]
    [Range(0, 1)]
    public float FiveMatchColorChange = 0.2f;
    [Header("6개 매치시에 색상을 변환시키는 비율")]
    [Range(0, 1)]
    public float SixMatchColorChange = 0.3f;

    private float fourOriginPercent;
    private float fiveOriginPercent;
    private float sixOriginPercent;

    [Space(10)]
    [Header("HP 가 깎일때 감소 속도")]
    public float HPDecreaseSpeed = 0.3f;        // HP가 깎일 때 감소하는 속도
    [Header("HP 깎일때 딜레이")]
    public float HPDecreaseDelay = 0.3f;        // HP가 깎인 후 텀을 두고 깎이는 시간
    [Header("전체 점수 체력")]
    public int HealthPoint = 1000;              // 전제 점수, 체력
    [Header("부활 대기 시간")]
    public int ResurrectionTime = 5;            // 부활 대기 시간 (광고 보고도 시간이 모자라면 게임오버)

    [Space(10)]
    [Header("색깔 변화 딜레이. 텍스트-> (One)-> 변화->(Two)-> 폭발 ->(Three)-> 떠있는 블럭 드롭")]
    public float ColorChangeDelayOne = 0.8f;         // 텍스트 출력 -> 색상 변경 간격.(5
    public float ColorChangeDelayTwo = 0.5f;         // 색상 변경 -> 폭발 간격.(6)
    public float ColorChangeDelayThree = 0.1f;       // 폭발 -> 떠있는 블럭 드롭 간격.(7)
    [Header("공격 받을 때 화면 흔들림의 양")]
    public float Shake = 5f;


    [Header("위험하다는 경고가 나오는 체력의 %")]
    public float AlertHP = 0.5f;        // 체력이 몇% 일때 Alert이 뜨는지

    public GameObject HighLightObject;            //현재 블럭들이 놓여질 위치를 미리보여주는 패널
    private GameObject[] highPanel;               //하이라이트 패널들 수량을 조절하기 때문에 배열에 동적할당.
    private int highPanelCount = 12;              //하이라이트 패녈 수량
    #endregion

	#region 인게임 메니저 레퍼런스들
    public AfterDrop AfterDrops;
	public MatchLogic   Matchlogics;
	public DropBlock    DropBlocks;
	public RotateBlock  RotateBlocks;
	public DestroyBlock DestBlocks;
	public MainCameraCtrl   MainCam;
	public ScoreControl ScoreCtrl;
	public PushUpBlock		PushBlocks;
	public AttackControl	AtkCtrl;
	public Health       MyHealth;
	public StateController StateCtrl;
    public GameObject DeadLine;

    public Transform BlockTrans;
	public Transform NextBlockTrans;
	public Transform FloorTrans;
	public MissionControl missionCtrl;
	public UIManager UImanager;
	public Transform DropBlockTrans;
	public Transform EffectTrans;

	public BlowEffect BlowFx;
	#endregion

    /////////////////////////////// variable
    private static IngameManager instance = null;
    public static IngameManager Instance
    {
        get
        {
            if (instance == null)
            {
                // This looks the component up by the scene object's exact name. After a scene
                // reload, the destroyed old instance compares equal to null under Unity's ==
                // operator, so the lookup runs again.
                instance = GameObject.Find("IngameManager").GetComponent<IngameManager>();
            }
            return instance;
        }
    }

    // 체력이 0일 경우 게임 오버 기능 
    public bool FreeMode = false;
	public bool GameOver = false;
	public bool Win = false;
    public bool adResurrection = false;
	private bool sendGameOverTapjoy = false;

	public Block CurrentBlock { get; private set; }
	public Block NextBlock { get; private set; }
	//블록 바닥 프리팹
	public GameObject CurrentFloor { get; private set; }

	[HideInInspector]
	public int ChapterNum;
	//월드맵 전체의 크기를 지정(Width)
	public int Width { get; private set; } = 12;
	//월드맵의 행렬
	public BlockField[,] Field { get; private set; }
	//3매치때 필요한 블럭 색상
	public List<Block.COLOR> ColorThree { get; private set; }
	//4매치때 필요한 블럭 색상
	public List<Block.COLOR> ColorFour { get; private set; }
	//5매치때 사용하는 블럭 색상
	public List<Block.COLOR> ColorFive { get; private set; }

	public int BlockDropTotalCount { get; private set; }

	public StageGridItem DataStage { get; private set; }
	public StageGridItem ObjectStage { get; private set; }

	public float AngleValue { get; private set; }

	public int BettingDia { get; private set; }

	void Awake()
    {
        DataManager.Instance.PlayGameOnce = true;
        Application.targetFrameRate = 60;
        IOSLeaderboard.OpenNow = false;
		// The inspector values are captured before any decrease so that ResetColorChangePercent
		// can restore them.
		fourOriginPercent		= FourMatchColorChange;
		fiveOriginPercent		= FiveMatchColorChange;
		sixOriginPercent		= SixMatchColorChange;

		// One column step must divide 360 exactly, or tab rotations drift off the column grid.
		if ((360 % Width) != 0)
		{
			Util.WarningLog("Tab Rotate Angles are not match...");
		}

		// Integer division happens before the float conversion. With Width 12 this gives 30
		// degrees per column; with a Width of 7 it would give 51, and the columns would not close
		// the circle.
		AngleValue = 360 / Width;

		DataStage = DataManager.Instance.GetSelectedStage();

		FreeMode = DataStage.FreeMode;

		// In free mode the floor, cube prefab and BGM come from a random stage. Missions, betting,
		// tracking and score keys still use DataStage.
		ObjectStage = (FreeMode) ? DataManager.Instance.GetRandomStage() : DataStage;

		ChapterNum = DataManager.Instance.GetSelectedChapter();
		//배경음악 재생
		SoundManager.Instance.PlayIngameBGM(ObjectStage.StageNumber);
		DeadLine.SetActive(false);
		// This must run after DataStage, ObjectStage and ChapterNum are set, because CreateFloor
		// and missionCtrl.Initialize read them.
		Initialize();

        ADxEvent.Instance.LoadInterstitial();
        ADxEvent.Instance.LoadRewarededVideo();
    }

    public void Initialize(int startLevel = 1)
    {
        InitIngameSystem();
    }

	void InitIngameSystem()
    {
        sendGameOverTapjoy = false;
        GameOver = false;
        Win = false;
		BlockDropTotalCount = 0;

		// Field is rebuilt here, so every manager below must be re-initialized with the new array
		// after a restart, or it keeps the old grid.
		CreateField();	//월드맵 생성.
        CreateFloor();	//바닥 생성.
		CreateHighlightPanel();		// 인게임 하이라이트 생성.
		InitBlockColor();	//블록 색상 초기화.
		//매니저 초기화 호출--------------------------------
		MainCam.Initialize(Width, Height, Field);
        Matchlogics.Initialize(Width, Height, Field);
        AfterDrops.Initialize(Width, Height, Field);
        DropBlocks.Initialize(Width, Height, Field);
        RotateBlocks.Initialize(Width, Height, Field);
        DestBlocks.Initialize(Width, Height, Field);
        PushBlocks.Initialize(Width, Height, Field);
		missionCtrl.Initialize(DataStage.StageNumber, ChapterNum);
		if (!FreeMode)
		{
			UImanager.SetMaxMissionCount(missionCtrl.GetMaxStage());
			UImanager.DisplayMission(missionCtrl.GetMissionList(), CurStageCount);
		}
		else
		{
			UImanager.HideMission();
		}
		AtkCtrl.Initialize();
		ScoreCtrl.Initialize(UImanager);
		MyHealth.Initialize(HealthPoint);

		BettingDia = DataStage.BettingDia;

		UImanager.InitMyInfo(DataManager.Instance.UserID, DataManager.Instance.UserSpr);
		UImanager.TurnOffTutorial();
		// The inspector DropSpeed is overwritten by the mission base speed, so only the mission
		// data sets the starting speed.
		DropSpeed = missionCtrl.GetBaseSpeed();
		freeSpeedUpCnt = 0;
		ShowTutorialCheck();
		//-----------------------------이 위에서 초기화 후 스테이트 시작.
		StateCtrl.StateStart(DataStage.StageNumber);
	}

	//게임 종료
	public void ShowGameOver()
	{
		SetActiveTutorial(false);

		UImanager.GameOver(Win);

		if (!Win)
		{
			// The label is the 1-based stage then chapter, two digits each. Stage 0, chapter 2
			// gives "0103".
			TrackController.Instance.TrackEvent(TrackController.CATEGORY.GAMEPLAY, "Fail",
				string.Format("{0:00}{1:00}", DataStage.StageNumber + 1, ChapterNum + 1), CurStageCount.ToString());
		}

		TrackController.Instance.TrackEvent(TrackController.CATEGORY.GAMEPLAY, "PlayWorldFinish",
			string.Format("{0:00}{1:00}", DataStage.StageNumber + 1, ChapterNum + 1), (Win) ? "Win" : "Lose");

        if (DataStage.FreeMode)
        {
            // In free mode the world score is added here, 10 points per score point, so a score of
            // 57 adds 570. ThemeClear returns before saving in free mode, so this is not counted
            // twice.
            int worldScore = Util.LoadIntData(DataManager.Instance.KEY_WORLD_SCORE[DataStage.StageNumber]);
            worldScore += ScoreCtrl.Score * 10;
            Util.SaveIntData(DataManager.Instance.KEY_WORLD_SCORE[DataStage.StageNumber], worldScore);
        }
	}
	// 게임 시작 버튼 누를 시 진행
	public void RestartGame()
	{
		Util.RemoveAllChild(DropBlockTrans);
		Util.RemoveAllChild(BlockTrans);
		Util.RemoveAllChild(NextBlockTrans);

		UImanager.OnRestartClick();
		// Reset before InitIngameSystem, which reads CurStageCount for the mission display and the
		// tutorial check.
		CurStageCount = 1;
		InitIngameSystem();
	}

    public void CreateHighlightPanel()
    {
        //하이라이트 패널 동적할당
        if (highPanel == null)
        {
            highPanel = new GameObject[highPanelCount];

            for (int i = 0; i < highPanelCount; i++)
            {
                highPanel[i] = Instantiate(HighLightObject, DropBlockTrans);
            }
        }

		//하이라이트 패널 초기화
		for (int i = 0; i < highPanelCount; i++)
		{
			highPanel[i].transform.position = Vector3.zero;
			highPanel[i].transform.localEulerAngles = Vector3.zero;
			highPanel[i].SetActive(false);
		}

    }//End of CreateHighlightPanel()

	public void ShowTutorialCheck()
	{
		// The tutorial shows only on the first wave of stage 0, chapter 0.
		SetActiveTutorial((DataStage.StageNumber == 0 && CurStageCount <= 1 && 0 == ChapterNum));
	}

	public void TutorialCheck()
    {
		if(CurStageCount >= tutorialEndStage)
		{
			SetActiveTutorial(false);
		}
	}

	public void SetActiveTutorial(bool active)
	{
		for (int i = 0; i < tutorialObj.Length; i++)
		{
			tutorialObj[i].SetActive(active);
		}
	}

    //다음 떨어질 블럭이 어디에 떨어질지 표시해주는 함수  
    public void ShowDropSpot()
    {
        //블럭을 한 열씩만 검사할 것에 대비하여 리스트에 넣음
        List<BlockField> targetList = new List<BlockField>();
        // BlockFieldInfo must be non-empty. The first cell found in each column stands for that
        // column.
        targetList.Add(CurrentBlock.BlockFieldInfo[0]);

        float rotY; //현재 열의 회전축 각도
        int x;  //현재 열의 x좌표
        int y;  //현재 열의 타겟위치 y좌표

        //열 추가 성립 여부
        bool alreadyListed = false;

        //중복 체크
        for (int i = 1; i < CurrentBlock.BlockFieldInfo.Count; i++)
        {
            alreadyListed = false;
            //넣을 블럭의 열 X값
            x = CurrentBlock.BlockFieldInfo[i].X;

            //리스트에 있는 X값과 같은지 체크
            for (int j = 0; j < targetList.Count; j++)
            {
                //만약 같다면 break
                if (targetList[j].X == x)
                {
                    alreadyListed = true;
                    break;
                }
            }
            //열이 같지 않다면 리스트에 추가
            if (!alreadyListed)
            {
                targetList.Add(CurrentBlock.BlockFieldInfo[i]);
            }
        }
        //타겟리스트에 있는 열들을 스캔하여 하이라이트 패널을 띄운다.
        for (int i = 0; i < targetList.Count; i++)
        {
            x = targetList[i].X;
            // The scan goes from the top down to the highest occupied cell. If the top block is at
            // y=3, the panel goes to 4; an empty column puts it at 0.
            y = Height;
            while (true)
            {
                --y;
                if (y < 0)
                {
                    //이만큼 내리면 바닥에 도착함. 
                    break;
                }
                if(!Field[x, y].IsEmpty)
                {
                    //이만큼 내리면 밟는 블럭이 있음. 
                    break;
                }
            }
            highPanel[i].SetActive(true);
            // The panel stays at x=z=0. The column is reached only through the Y rotation copied
            // from the target cell.
            highPanel[i].transform.position = new Vector3(0, (y < 0) ? 0 : y + 1, 0);
            //현재 타겟열의 회전축이 얼마만큼 돌아가 있는지 저장
            rotY = targetList[i].SingleBlock.transform.localEulerAngles.y;
            //하이라이트 패널을 그만큼 돌려준다.
            highPanel[i].transform.localEulerAngles = new Vector3(0, rotY, 0);
        }
    }//End of ShowDropSpot()
    //다음 떨어질 블럭이 어디에 떨어질지 표시해주는 패널을 지운다.
    public void HideDropSpot()
    {
        for (int i = 0; i < highPanel.Length; i++)
        {
            highPanel[i].SetActive(false);
        }
    }//End of HideDropSpot()

    private void InitBlockColor()
    {
        ColorThree = new List<Block.COLOR>();
        ColorFour = new List<Block.COLOR>();
        ColorFive = new List<Block.COLOR>();

        ColorThree.Add(Block.COLOR.RED);
        ColorThree.Add(Block.COLOR.YELLOW);
        ColorThree.Add(Block.COLOR.BLUE);

        ColorFour.Add(Block.COLOR.RED);
        ColorFour.Add(Block.COLOR.YELLOW);
        ColorFour.Add(Block.COLOR.BLUE);
        ColorFour.Add(Block.COLOR.GREEN);

        ColorFive.Add(Block.COLOR.RED);
        ColorFive.Add(Block.COLOR.YELLOW);
        ColorFive.Add(Block.COLOR.BLUE);
        ColorFive.Add(Block.COLOR.GREEN);
        ColorFive.Add(Block.COLOR.BLACK);
    }

	public Color GetScoreColor(ScoreControl.TYPE type, int scr)
	{
		// Match sizes outside 3–6 fall back to ScoreSix. Types not listed here get white.
		if (type == ScoreControl.TYPE.COMBO || type == ScoreControl.TYPE.NONE)
        {
			switch (scr)
            {
			    case 3:
				    return ScoreThree;
			    case 4:
				    return ScoreFour;
			    case 5:
				    return ScoreFive;
			    case 6:
				    return ScoreSix;
            }
            return ScoreSix;
        }
		else if (type == ScoreControl.TYPE.LINE ||
			type == ScoreControl.TYPE.LINE_DOUBLE ||
			type == ScoreControl.TYPE.LINE_TRIPLE ||
			type == ScoreControl.TYPE.ALL_CLEAR)
		{
			return LineClearColor;
		}
		return Color.white;
	}

	//월드 맵 생성
	private void CreateField()
    {
        if (Field != null)
            Field = null;

        // The field is indexed [x, y]. x is the column around the floor, from 0 to Width-1; y is
        // the row upward, from 0 to Height-1.
        Field = new BlockField[Width, Height];
        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j++)
            {
                Field[i, j] = new BlockField(i, j);
            }
        }

        // The line is offset half a unit so it sits between rows LimitHeight-1 and LimitHeight, at
        // 9.5 for a LimitHeight of 10.
        DeadLine.transform.localPosition = new Vector3(0,LimitHeight-0.5f,0);
    }//End of CreateField()

    //바닥 프리팹 생성
    private void CreateFloor()
    {
        //이미 만들어있는 블럭 바닥 파괴
        if (CurrentFloor != null)
        {
            Destroy(CurrentFloor);
        }
        //새로운 블럭 바닥 생성
        CurrentFloor = Instantiate(ObjectStage.gameObject, FloorTrans);
        FloorTrans.localEulerAngles = Vector3.zero;

        //바닥 위치 조정
        CurrentFloor.transform.localPosition = new Vector3(0, -1.5f, 0);
    }//End of CreateFloor()

	//블록 생성
	public void CreateBlock()
	{	//처음 생성할 때를 제외하고 CurrentBlock에
		//Next에 있는 블록 복사 (색상 변형 블럭 or 돌 블럭)
		GameObject blockObject = null;

		// Two paths build the pair. If NextBlock exists, the current block becomes a clone of it,
		// or a plain Create(false, false) while an attack drop is active. NextBlock is then
		// destroyed and rebuilt only when next turn is not an attack. If that leaves NextBlock
		// null, the block at 552 also runs in the same call.
		if (NextBlock != null)
		{
			if (CurrentBlock != null)
				Destroy(CurrentBlock.gameObject);

			blockObject = Instantiate(ObjectStage.Cube.gameObject, DropBlockTrans);

			CurrentBlock = blockObject.GetComponent<Block>();
			if (!AtkCtrl.NowAttackBlockDrop())
			{
				CurrentBlock.CloneNextBlock(NextBlock);
			}
			else
			{
				CurrentBlock.Create(false, false);
			}
			Destroy(NextBlock.gameObject);
			NextBlock = null;

			// 다음 블럭 생성
			if (!AtkCtrl.NextTurnAttackBlockDrop())
			{
				blockObject = Instantiate(ObjectStage.Cube.gameObject, NextBlockTrans);

				NextBlock = blockObject.GetComponent<Block>();
				NextBlock.Create(missionCtrl.onStoneMission);
				NextBlock.SetNextBlockCameraPos();
			}
		}

		if (NextBlock == null)
		{	// 다음 블럭 생성
			if (!AtkCtrl.NextTurnAttackBlockDrop())
			{
				blockObject = Instantiate(ObjectStage.Cube.gameObject, NextBlockTrans);

				NextBlock = blockObject.GetComponent<Block>();
				NextBlock.Create(missionCtrl.onStoneMission, true);
				NextBlock.SetNextBlockCameraPos();
			}
			 // 현재 블럭(공격용) 생성
			if (AtkCtrl.NowAttackBlockDrop())
			{
				if (CurrentBlock != null)
					Destroy(CurrentBlock.gameObject);
				CurrentBlock = null;
			}

			if (CurrentBlock == null)
			{
				blockObject = Instantiate(ObjectStage.Cube.gameObject, DropBlockTrans);

				CurrentBlock = blockObject.GetComponent<Block>();
				CurrentBlock.Create();
			}
		}
		
		//총 블록 생성 갯수.
		SetDropYPoint();
		DropBlocks.StartBlockToField();
		ScoreCtrl.AddBlockDropCount();
		BlockDropTotalCount++;
	}

	//떨어지는 블록이 while 문의 개수(웨이브)에 따라 스피드 빨라짐//프리모드//
	public void FreeIncreaseDropSpeed()
	{
		// The speed rises once every SpeedIncInterval calls, capped at maxDropSpeed. With interval
		// 3, step 0.5 and start 3, the third call gives 3.5.
		if (++freeSpeedUpCnt >= missionCtrl.freeMissionData.SpeedIncInterval)
		{
			DropSpeed += missionCtrl.freeMissionData.incDropSpeed;
			DropSpeed = Mathf.Min(DropSpeed, missionCtrl.freeMissionData.maxDropSpeed);
			freeSpeedUpCnt = 0;
		}
	}

	//던전일때
	public void IncreaseDropSpeed()
    {
		// In dungeon mode the speed rises on every call, capped at the theme maximum.
		DropSpeed += missionCtrl.curTheme.incDropSpeed;
		DropSpeed = Mathf.Min(DropSpeed, missionCtrl.curTheme.maxDropSpeed);
	}

	public void AddBlockDropCount()
	{
		BlockDropTotalCount++;
	}

	//5매치 이상 색상 변화 확률 줄임(난이도 조절)
	public void DecreaseColorChangePercent()
	{
		// These cuts compound over repeated calls, for example 0.2 → 0.1 → 0.05, until
		// ResetColorChangePercent.
		FourMatchColorChange *= 0.5f;
		FiveMatchColorChange *= 0.5f;
		SixMatchColorChange *= 0.6f;
	}

	public void ResetColorChangePercent()
	{
		FourMatchColorChange = fourOriginPercent;
		FiveMatchColorChange = fiveOriginPercent;
		SixMatchColorChange = sixOriginPercent;
	}

	/// <summary>
	/// Only index 0 is swapped with a random index, ten times. The list returned is the shared
	/// ColorFive instance, so the reordering persists into later calls and into every other holder
	/// of ColorFive.
	/// </summary>
	public List<Block.COLOR> ShuffleColor()
	{

		int iter = 0;
		int randomIndex = 0;
		Block.COLOR temp;
		List<Block.COLOR> list = GetCurrentColorList();
		for (; iter < 10; iter++)
		{
			randomIndex = Random.Range(0, list.Count);

			//기존 색상의 첫번째 값과 무작위 값을 교체 후
			temp = list[0];
			list[0] = list[randomIndex];
			list[randomIndex] = temp;
		}
        return list;
	}

    //5매치에 관련한 색상 리스트 리턴-> 필요하면 4나 3으로 바꿔준다.
    public List<Block.COLOR> GetCurrentColorList()
	{
		return ColorFive;
	}

	/// <summary>
	/// This returns 0 both for an empty field and for a top block in row 0.
	/// </summary>
	private int GetTopBlockY()
	{
		for (int i = Height - 1; i >= 0; --i)
		{
			for (int j = 0; j < Width; ++j)
			{
				if (!Field[j, i].IsEmpty)
				{
					return i;
				}
			}
		}
		return 0;
	}

	public List<MatchBlock> GetBottomBlocks()
	{
		List<MatchBlock> list = new List<MatchBlock>();

		for (int i = 0; i < Width; ++i)
		{
			list.Add(new MatchBlock(i, 0, Field[i, 0].BlockColor));
		}
		return list;
	}

    //시작 지점을 Y12로 바꿔줌.
    public void SetDropYPoint()
	{
        DropPointY = 12;
	}

	//월드 맵이 완전히 초기화 될 때 까지 비운다.
	public void ResetAllBlocks()
    {
        for (int i = 0; i < Width; i++)
            for (int j = 0; j < Height; j++) Field[i, j].SetEmpty();
        if (CurrentBlock != null)
        {
            Destroy(CurrentBlock.gameObject);
            CurrentBlock = null;
        }
        if (NextBlock != null)
        {
            Destroy(NextBlock.gameObject);
            NextBlock = null;
        }
    }//End of ResetAllBlocks()

    public bool IsHealthZero()
	{
		if (MyHealth.CurrHealth <= 0)
		{
			return true;
		}
		return false;
	}

	public bool IsLimitOverGameOver()
	{
		// With LimitHeight 10, any block in row 10 or higher ends the game.
		if (GetTopBlockY() >= LimitHeight)
		{
			return true;
		}
		return false;
	}

	public void SeeAdsClick()
    {
    }

	public void ColorRotate()
	{
		//DROP , SLOW_DROP 상태가 아니면 바꾸지 않음
		if (StateCtrl.CurrentState != StateController.STATE.DROP
			&& StateCtrl.CurrentState != StateController.STATE.SLOW_DROP)
		{
			return;
		}
		// This relies on enum order: every type from UP_CENTER onward keeps its colors.
		if(CurrentBlock.BlockType>=Block.TYPE.UP_CENTER)
		{
			return;
		}
        //셀들의 색상을 백업하기 위한 임시 리스트
        List<Block.COLOR> _colors = new List<Block.COLOR>();
        for (int i = 0; i< CurrentBlock.BlockFieldInfo.Count; i++)
        {
            _colors.Add(CurrentBlock.BlockFieldInfo[i].BlockColor);
        }
        GameObject obj = null;
        int max = CurrentBlock.BlockFieldInfo.Count;

        for (int i=0; i<CurrentBlock.BlockFieldInfo.Count; i++)
        {
            obj = null;
            // Each cell takes the next cell's color and the last takes the first, for example
            // [R,Y,B] → [Y,B,R].
            CurrentBlock.BlockFieldInfo[i].BlockColor = _colors[(i+1+max) % max];
            Destroy(CurrentBlock.BlockFieldInfo[i].SingleBlock);
			obj = Instantiate<GameObject>(CurrentBlock.BlockObj[(int)CurrentBlock.BlockFieldInfo[i].BlockColor], CurrentBlock.transform);
            // Each cell is turned back by AngleValue per column away from the drop column, so it
            // stays over its own column. Cell i sits at height i inside the block.
            obj.transform.localEulerAngles = new Vector3(0,
                -AngleValue * (CurrentBlock.BlockFieldInfo[i].X - DropBlocks.DropPointX),
                0);
            obj.transform.localPosition = new Vector3(0,i,0);
            obj.name = i.ToString();
            CurrentBlock.BlockFieldInfo[i].SingleBlock = obj;
            CurrentBlock.BlockFieldInfo[i].SingleBlock.GetComponent<Animator>().enabled = true;
        }
		// The new instances start untinted, so the attack darkness has to be applied again.
		SetDropBlockDark(AtkCtrl.NowFieldBlockDark());
	}

	private IEnumerator PopEffect(GameObject effect)
	{
		effect.SetActive(true);

		yield return new WaitForSeconds(0.4f);

		effect.SetActive(false);
	}

	public void ChangeBlockColors(int x, int y, Block.COLOR col)
	{
		if (Field[x, y].IsEmpty)
		{
			return;
		}

        //바꾸려는 색상과 같은 블럭이라면 애니메이션만 재생함.
        if (Field[x, y].BlockColor == col)
		{
			Field[x, y].SingleBlock.GetComponent<Animator>().enabled = true;
			Field[x, y].SingleBlock.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_TintColor", Color.white);

			StartCoroutine(PopEffect(Field[x, y].SingleBlock.GetComponent<Cube>().PopParticle));
			return;
		}

		//위치 조정을 위해
		Vector3 currentPosition = Field[x, y].SingleBlock.transform.position;
		Vector3 currentEulerAngle = Field[x, y].SingleBlock.transform.eulerAngles;

		//기존 블럭 파괴
		Destroy(Field[x, y].SingleBlock);

		//색상 변경
		Field[x, y].BlockColor = col;

		//변경된 블록 생성
		Field[x, y].SingleBlock = Instantiate(CurrentBlock.BlockObj[(int)col], BlockTrans);
		Field[x, y].SingleBlock.transform.position = currentPosition;
		Field[x, y].SingleBlock.transform.eulerAngles = currentEulerAngle;
		Cube tempCube = Field[x, y].SingleBlock.GetComponent<Cube>();

		//원래대로 돌림
		Field[x, y].SingleBlock.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_TintColor", Color.white);
		tempCube.Anim.enabled = true;

		//이펙트
		StartCoroutine(PopEffect(tempCube.PopParticle));
	}

	//드랍될 블럭을 어둡게함.
	public void SetDropBlockDark(bool dark)
	{
		for (int i = 0; i < CurrentBlock.BlockFieldInfo.Count; i++)
		{
			CurrentBlock.BlockFieldInfo[i].SingleBlock.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_TintColor", (dark) ? DarknessColor : Color.white);
		}
	}

	public void SetBlockWhite()
	{
		//전 필드를 순회하며 비지 않은 블럭을 흰색으로 되돌림
		for (int i = 0; i < Width; i++)
		{
			for (int j = 0; j < Height; j++)
			{
				if (!Field[i, j].IsEmpty)
				{
					Field[i, j].SingleBlock.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_TintColor", Color.white);
				}
			}
		}
	}

	//특정 블럭 제외한 블럭을 어둡게 하기
	public void SetBlockDark(List<MatchBlock> exceptionBlocks)
	{
		bool isException = false;
		//전 필드를 순회하며 비지 않은 블럭을 DarknessColor로 섞어줌
		for (int i = 0; i < Width; i++)
		{
			for (int j = 0; j < Height; j++)
			{
				if (Field[i, j].IsEmpty)
				{
					continue;
				}
				//검은 블럭은 반짝이므로 다시 어둡게 되지 않도록 처리.
				if (Field[i, j].BlockColor == Block.COLOR.STONE)
				{
					continue;
				}
				isException = false;
				//예외 사항(특수 블록)을 검사.
				for (int t = 0; t < exceptionBlocks.Count; t++)
				{
					if (i == exceptionBlocks[t].X && j == exceptionBlocks[t].Y)
					{
						isException = true;
						break;
					}
				}
				//예외가 아니면 어둡게 만듬
				if (!isException)
				{
					Field[i, j].SingleBlock.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_TintColor", DarknessColor);
				}
			}
		}
	}

	//바닥에 있는 블락을 어둡게
	public void SetBottomBlockDark()
	{
		for (int i = 0; i < Width; i++)
		{
			if (!Field[i, 0].IsEmpty)
			{
				Field[i, 0].SingleBlock.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_TintColor", DarknessColor);
			}
		}
	}

	private int freeSpeedUpCnt = 0;

	[Space(10)]
	[Header("암전 효과 색상")]
	public Color DarknessColor;

	[Space(20)]
	[Header("블럭을 빈 공간 없이 떨어뜨리는 모드")]
	public bool DropAllBlockMode = false;

	[Header("블럭의 색상을 최대한 중복없이 나오도록 하는 모드")]
	public bool BlockColorSeparateMode = false;

	public int GetRewardADsDia()
	{
		if (Win)
		{
			// For example, a score of 250 with RecoupPercent 0.1 gives 25.
			return Util.RoundToInt(ScoreCtrl.Score * DataStage.RecoupPercent);
		}
		return Util.RoundToInt(ScoreCtrl.Score * DataStage.RecoupPercent);
	}

	public void ShowLeaderBoard()
	{
		SceneManager.LoadScene(1);
	}

	public void BackToLobby()
	{
		if (!sendGameOverTapjoy)
		{
			sendGameOverTapjoy = true;
		}
		
		//게임 오버 광고 빈도에 맞춰서 
		int iCount = DataManager.Instance.GetPlayCount();
		
		// GameOverAdsPrequency must be non-zero or the modulo throws. A play count of 0 also
		// matches.
		if (iCount % DataManager.Instance.GameOverAdsPrequency == 0)
		{
			Util.DebugLog("Interstitial ADs Call");
			
			//noAds
			if (DataManager.Instance.NoAdsActivate == true)
			{
            	Util.DebugLog("Noads Activate. Interstitial ads not showing");
				SceneManager.LoadScene(1);
				return;
			}
			// The lobby always loads: right away on a failed show, otherwise in AdShowCallback.
			if (ADxEvent.Instance.ShowInterstitial(AdShowCallback) == false)
            {
                Util.DebugLog("Interstital ads failed..");
                ADxEvent.Instance.LoadInterstitial();
                SceneManager.LoadScene(1);
            } 
		}
		else
		{
           SceneManager.LoadScene(1);
        }
	}

	public void Resurrection()
	{
	}

	private void AdShowCallback(string result)
	{
		Util.DebugLog("Interstitial Ad callback: " + result);

		if (string.IsNullOrEmpty(result))
        {
          SceneManager.LoadScene(1);
        }
		else
		{
          SceneManager.LoadScene(1);
      	}
	}

	private void ThemeClear()
    {
        Win = true;
		GameOver = true;

		// Free mode skips saving progress; ShowGameOver adds its world score instead.
		if (DataStage.FreeMode) return;

        SaveWorldScore(DataStage.StageNumber, ScoreCtrl.Score * 10);

        //4차원 - 1-1 클리어	1
        int iClearTheme = Util.LoadIntData(DataManager.Instance.KEY_CLEARTHEME);

		// There are four chapters per stage: stage 1, chapter 2 gives 6. Progress rises by one
		// only when this theme is past the saved count, so replays never raise it.
		int themeIndex = DataStage.StageNumber * 4 + ChapterNum;

		if (iClearTheme < themeIndex + 1)
		{
			iClearTheme += 1;
			Util.SaveIntData(DataManager.Instance.KEY_CLEARTHEME, iClearTheme);
			
			// Chapter 3 is the last of a stage's four, so clearing it reports the stage
			// achievement.
			if (ChapterNum == 3)
			{
				MultiPlatformSocial.Instance.ReportAchievementProgress(DataManager.Instance.GetAchieveId(DataStage.StageNumber), 100, null);
			}
		}

        if(DataStage.StageNumber == 0 && ChapterNum == 3)
        {
			TrackController.Instance.PlacementCall("World1Clear", true);
		}
	}

    void SaveWorldScore(int _world, int _score)
    {
        int worldScore = Util.LoadIntData(DataManager.Instance.KEY_WORLD_SCORE[_world]);
        worldScore += _score;
        Util.SaveIntData(DataManager.Instance.KEY_WORLD_SCORE[_world], worldScore);

        MultiPlatformSocial.Instance.ReportLeaderboardScore(DataManager.Instance.GetLeaderBoardId(_world), worldScore, null);
    }

	public bool IsThemeClear()
	{
		// Besides the check, this has the side effect of setting Win and GameOver through
		// ThemeClear.
		if (CurStageCount > missionCtrl.GetMaxStage())
		{
			ThemeClear();
			return true;
		}
		return false;
	}

	public int StageClear()
	{
		// The count is pre-incremented, so the new stage count is returned.
		return ++CurStageCount;
	}

	//DEBUG 용 함수 : 현재 Stage를 강제로 넘긴다.
	public void ForceClear()
	{
		List<Mission> mlist = missionCtrl.GetMissionList();
		for (int i = 0; i < mlist.Count; i++)
		{
			mlist[i].clear = true;
		}
		// The count is set past the last stage so the next IsThemeClear succeeds.
		CurStageCount = missionCtrl.GetMaxStage() + 1;
		StateCtrl.StateChange(StateController.STATE.MISSION_UPDATE);
	}

	//DEBUG 용 함수 : 점수 100점 추가.
	public void ForceScoreUp()
	{
		ScoreCtrl.AddScore(ScoreControl.TYPE.NONE, 100);
	}
}
