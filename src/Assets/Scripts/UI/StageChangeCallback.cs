/// <summary>
/// 로비 스테이지 이동이 끝났을 때 호출.
/// </summary>
public delegate void StageChangeCallback();
