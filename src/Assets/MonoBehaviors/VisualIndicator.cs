/*
 * Draws a directional hint toward in-world noises on four edge panels. A Ping warps a hidden
 * NavMeshAgent to Oswald, paths to the sound and finds the first other room the path enters. It
 * then aims either at the sound itself or at the door leading to that room. Update turns that
 * stored direction into north, south, east and west alphas, scaled by a ping strength that fades
 * from 1. A ping of a given type is accepted only when the cycling colour index lands on that
 * type, unless priority is overridden.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class VisualIndicator : SingletonMB<VisualIndicator>
{
    [SerializeField] private Color[] _indicatorColors;
    [SerializeField] private AnimationCurve _verticalAlpha;
    [SerializeField] private AnimationCurve _horizontalAlpha;
    [SerializeField] private AnimationCurve _distanceAlpha;
    [SerializeField] private CanvasGroup _northCG;
    [SerializeField] private CanvasGroup _southCG;
    [SerializeField] private CanvasGroup _eastCG;
    [SerializeField] private CanvasGroup _westCG;
    [SerializeField] private Image[] _vignettes;
    [SerializeField] private LayerMask _roomMask;
    
    public const int DETECTION_DIST = 2;
    
    [SerializeField] private NavMeshAgent _navMeshAgent;
    private NavMeshPath _path;

    private const string _WORLDNOISEINDICATORKEY = "WorldNoiseIndicator";
    
    private string _trackedRoom;
    private int _currentColor;
    private float _dotZ;
    private float _dotX;
    private float _distance;
    /// <summary>
    /// Ping strength is set to 1 by an accepted Ping and lowered by the frame time each Update, so
    /// the panels fade over about one second. While it is above zero, non-override pings are
    /// ignored.
    /// </summary>
    private float _pingAlpha;
    private Vector3 _direction;
    private bool _enabled;
    

    private void Start()
    {
        UpdateEnabled();
        AccessibilityHandler.OnSettingsSaved += UpdateEnabled;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AccessibilityHandler.OnSettingsSaved -= UpdateEnabled;
    }

    private void UpdateEnabled()
    {
        _enabled = SettingsSave.Current.GetInt(_WORLDNOISEINDICATORKEY, 0) == 1;
        _currentColor = -1;
        
        _northCG.alpha = 0;
        _southCG.alpha = 0;
        _eastCG.alpha = 0;
        _westCG.alpha = 0;
    }

    private void Update()
    {
        if (!_enabled) return;
        if(LocationManager.Instance == null) return;
        
        string currentRoomName = LocationManager.Instance.VisibleRoom ? LocationManager.Instance.VisibleRoom.name : "";
        // With no visible room, or in a room whose name contains Future, the last character of the
        // location prefix is read as a digit. A value below 5 hides every panel and skips the
        // update; this includes the -1 that GetNumericValue gives for a non-digit.
        if (LocationManager.Instance.VisibleRoom == null || currentRoomName.Contains("Future", System.StringComparison.OrdinalIgnoreCase))
        {
            string currentLocation = LocationManager.Instance.LocationPrefix;
            int locationID = (int)System.Char.GetNumericValue(currentLocation.ToCharArray()[currentLocation.Length - 1]);
            if (locationID < 5)
            {
                _northCG.alpha = 0f;
                _southCG.alpha = 0f;
                _eastCG.alpha = 0f;
                _westCG.alpha = 0f;
                return;
            }
        }



        // These are the components of the stored direction along world Z and X. For a sound due
        // east, dotZ is 0 and dotX is 1, so east reads its curve at 1, west at -1, and north and
        // south both at 0.
        _dotZ = Vector3.Dot(_direction, Vector3.forward);
        _dotX = Vector3.Dot(_direction, Vector3.right);
        _distance = _distanceAlpha.Evaluate(LocationManager.PathfindingDistance(_trackedRoom));

        _northCG.alpha = _pingAlpha * _verticalAlpha.Evaluate(_dotZ);
        _southCG.alpha = _pingAlpha * _verticalAlpha.Evaluate(-_dotZ);
        _eastCG.alpha = _pingAlpha * _horizontalAlpha.Evaluate(_dotX);
        _westCG.alpha = _pingAlpha * _horizontalAlpha.Evaluate(-_dotX);
        
        _pingAlpha -= Time.deltaTime;
    }

    public void Ping(Vector3 audioPosition, int noiseType = 0, bool overridePingPriority = false)
    {
        // Type 0 noises are dropped while the object returned by GetSpringBonnie is inactive in
        // the hierarchy.
        if (!BonnieController.Instance.GetSpringBonnie.gameObject.activeInHierarchy && noiseType == 0) return;
        if (_pingAlpha > 0f && !overridePingPriority) return;
        // With override, the index is set one below noiseType so that UpdateColor lands exactly on
        // it. Without override, each call that gets this far advances the index 0, 1, 2, 0, and
        // only a matching ping continues. From index 0, a type 2 ping first moves to 1 and is
        // rejected; the next moves to 2 and is accepted. The vignettes are recoloured even for
        // rejected pings.
        if (overridePingPriority) _currentColor = noiseType - 1;
        UpdateColor();
        if (_currentColor != noiseType) return;

        Vector3 position;
        if (NavMesh.SamplePosition(GameManager.Instance.Oswald.transform.position, out NavMeshHit hit, 3f,
                NavMesh.AllAreas))
        {
            position = hit.position;
        }
        else
        {
            position = GameManager.Instance.Oswald.transform.position;
        }
        _navMeshAgent.Warp(position);
        
        CalculatePathToAudioPosition(audioPosition);
        FindTrackedRoom();
        Vector3 targetLocation = FindDoorToTrackedRoom();
        CalculateDirection(targetLocation, audioPosition);

        _pingAlpha = 1f;
    }

    private void UpdateColor()
    {
        _currentColor++;
        if (_currentColor >= 3) _currentColor = 0;
        foreach (var vignette in _vignettes)
        {
            vignette.color = _indicatorColors[_currentColor];
        }
    }

    private void CalculatePathToAudioPosition(Vector3 audioPosition)
    {
        _path = new NavMeshPath();
        NavMesh.SamplePosition(audioPosition, out NavMeshHit hit, DETECTION_DIST, NavMesh.AllAreas);
        _navMeshAgent.CalculatePath(hit.position, _path);
    }

    private void FindTrackedRoom()
    {
        _trackedRoom = LocationManager.Instance.CurrentRoomName;

        // Starts from the second corner and takes the first one that stands within 5 units above a
        // room collider other than the current room. A path with one or no corners leaves the
        // current room tracked.
        for (int i = 0; i < _path.corners.Length - 1; i++)
        {
            if (Physics.Raycast(_path.corners[i + 1], Vector3.down, out RaycastHit hit,
                    5f, _roomMask) && hit.collider.name != LocationManager.Instance.CurrentRoomName)
            {
                _trackedRoom = hit.collider.name;
                return;
            }
        }
    }

    private Vector3 FindDoorToTrackedRoom()
    {
        if (LocationManager.Instance.VisibleRoom == null) return Vector3.zero;
        foreach (var door in LocationManager.Instance.VisibleRoom.InteractableDoors)
        {
            // The first door in the visible room whose name contains the tracked room name is
            // used. The target sits 5 units from the door along its facing, with SE and SW both
            // pushed back and any other facing left without offset. Returns zero when no door
            // matches or no room is visible.
            if (door.name.Contains(_trackedRoom, System.StringComparison.OrdinalIgnoreCase))
            {
                Vector3 offset = Vector3.zero;
                switch (door.enterAnimFacing)
                {
                    case InteractableDoor.EnterAnimFacing.N:
                        offset = Vector3.forward * 5f;
                        break;
                    case InteractableDoor.EnterAnimFacing.E:
                        offset = Vector3.right * 5f;
                        break;
                    case InteractableDoor.EnterAnimFacing.W:
                        offset = Vector3.left * 5f;
                        break;
                    case InteractableDoor.EnterAnimFacing.SE:
                        offset = Vector3.back * 5f;
                        break;
                    case InteractableDoor.EnterAnimFacing.SW:
                        offset = Vector3.back * 5f;
                        break;
                }

                return door.Position + offset;
            }
        }

        return Vector3.zero;
    }

    private void CalculateDirection(Vector3 targetLocation, Vector3 audioPosition)
    {
        Vector3 oswaldPosition = GameManager.Instance.Oswald.transform.position;
        // In the current room the direction points straight at the sound. Otherwise it points at
        // the door target, which is the world origin when no door was found.
        _direction = _trackedRoom == LocationManager.Instance.CurrentRoomName ? (audioPosition - oswaldPosition).normalized : (targetLocation - oswaldPosition).normalized;
    }
}
