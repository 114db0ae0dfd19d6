using System;
using System.Collections.Generic;
using Size = System.Drawing.Size;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class MinimapManager : MonoBehaviour
{
    #region Singleton
    private static MinimapManager _Instance;
    /// <summary>
    /// The MinimapManager singleton instance.
    /// </summary>
    public static MinimapManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<MinimapManager>();
            }
            return _Instance;
        }
    }
    #endregion

    private float _ZoomAnimationDuration = 3000f;
    private float _ZoomAnimationTimeElapsed = 0f;
    private float _ZoomStart = 0f;
    private float _ZoomTarget = 0f;
    private bool _IsZoomedIn = true;

    public float Zoom;

    private GameObject _MinimapGameObject;
    private RectTransform _MinimapRectTransform;
    private float _MinimapRadius;
    private RawImage _MinimapImage;
    private GameObject _MinimapIconsGameObject;
    private Dictionary<string, MinimapIcon> _MinimapIcons;
    private TileBase _MinimapWhiteTile;
    private Camera _ReferenceCamera;
    private const float _TextureOrthoZoom = 15f;
    private Size _SingleTextureSize;
    private Size _FullTextureSize;
    private List<Texture2D> _FullTextures = new List<Texture2D>();
    private int _XIterations;
    private int _YIterations;
    private float _CameraHeight;
    private float _CameraWidth;
    private float _XOverscan;
    private float _YOverscan;
    private bool _CreationSuccessful = false;

    public void Initialize(GameObject minimapGameObject, Camera referenceCamera)
    {
        _MinimapGameObject = minimapGameObject;
        _MinimapRectTransform = minimapGameObject.GetComponent<RectTransform>();
        _MinimapRadius = _MinimapRectTransform.rect.width / 2.0f;
        _MinimapImage = _MinimapGameObject.FindChild("Mask").FindChild("MinimapImage").GetComponent<RawImage>();
        _MinimapIconsGameObject = _MinimapGameObject.FindChild("Mask").FindChild("Icons");
        _MinimapIcons = GetIcons();
        _MinimapWhiteTile = Resources.Load("Palette Tiles/Minimap Tiles/white") as Tile;

        _ReferenceCamera = referenceCamera;

        Zoom = ConfigurationManager.Instance.Minimap.ZoomedIn;
        _ZoomStart = Zoom;
        _ZoomTarget = Zoom;
    }

    /// <summary>
    /// Kicks off the process for creating the minimap images. Only needs to be called once during startup.
    /// </summary>
    /// <returns></returns>
    public bool CreateMinimap()
    {
        // Any exception is logged and reported as false. Update then does nothing, because
        // _CreationSuccessful stays false.
        try
        {
            // Setup the rendering camera with the needed texture
            _ReferenceCamera.targetTexture = Resources.Load("MainCameraRenderTexture") as RenderTexture;
            _SingleTextureSize = new Size(_ReferenceCamera.targetTexture.width, _ReferenceCamera.targetTexture.height);

            // Briefly disable the pixel-perfect camera for creating an accurate mini-map
            _ReferenceCamera.gameObject.GetComponent<UnityEngine.U2D.PixelPerfectCamera>().enabled = false;
            GameManager.Instance.PlayerCarGameObject.SetActive(false);

            // Save previous state
            RenderTexture previousRT = RenderTexture.active;
            Vector3 previousPosition = _ReferenceCamera.transform.position;
            bool previousOrthographic = _ReferenceCamera.orthographic;
            float previousOrthographicSize = _ReferenceCamera.orthographicSize;
            int previousCullingMask = _ReferenceCamera.cullingMask;
            Color previousBackgroundColour = _ReferenceCamera.backgroundColor;

            // Setup temporary render texture for minimap capture
            RenderTexture.active = _ReferenceCamera.targetTexture;

            // This changes the camera's position, size, culling mask and background, and sets the
            // overscan fields that Update relies on.
            Texture2D fullMinimapImageTexture = GetFullMinimapImageTexture();

            // Reset state
            _ReferenceCamera.targetTexture = null;
            _ReferenceCamera.transform.position = previousPosition;
            _ReferenceCamera.orthographic = previousOrthographic;
            _ReferenceCamera.orthographicSize = previousOrthographicSize;
            _ReferenceCamera.cullingMask = previousCullingMask;
            _ReferenceCamera.backgroundColor = previousBackgroundColour;

            // Cleanup
            RenderTexture.active = previousRT;
            _ReferenceCamera.gameObject.GetComponent<UnityEngine.U2D.PixelPerfectCamera>().enabled = true;
            GameManager.Instance.PlayerCarGameObject.SetActive(true);

            // Hide the tilemap once the minimap image has been created
            GameManager.Instance.MinimapTilemap.gameObject.SetActive(false);

            if (fullMinimapImageTexture != null)
            {
                _MinimapImage.texture = fullMinimapImageTexture;
                _CreationSuccessful = true;
                return true;
            }
            else
            {
                Debug.LogError("ERROR: The minimap texture returned was null, returning false.");
                return false;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"ERROR: Exception occurred when creating mini-map capture images. The exception is: {ex}");
            return false;
        }
    }

    /// <summary>
    /// Updates perframe.
    /// </summary>
    public void Update()
    {
        // Nothing is drawn or moved until CreateMinimap has succeeded, because the overscan values
        // and the image texture are only set there.
        if (_CreationSuccessful)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                // Animate zoom between zoomed in and zoomed out
                if (!_IsZoomedIn)
                {
                    // AnimateZoom always restarts from the fixed zoomed-in or zoomed-out level.
                    // Pressing Z during an animation therefore jumps to that level instead of
                    // reversing from the current zoom.
                    AnimateZoom(ConfigurationManager.Instance.Minimap.ZoomedOut, ConfigurationManager.Instance.Minimap.ZoomedIn, ConfigurationManager.Instance.Minimap.ZoomAnimationTime);
                    _IsZoomedIn = true;
                }
                else
                {
                    AnimateZoom(ConfigurationManager.Instance.Minimap.ZoomedIn, ConfigurationManager.Instance.Minimap.ZoomedOut, ConfigurationManager.Instance.Minimap.ZoomAnimationTime);
                    _IsZoomedIn = false;
                }
            }

            UpdateZoom();

            // Calculate the u,v offset for the player car
            float playerUvX = (GameManager.Instance.PlayerCarGameObject.transform.position.x - GameManager.Instance.TerrainTilemap.origin.x) / GameManager.Instance.TerrainTilemap.size.x;

            // Adjust the u,v coord for overscan
            playerUvX = playerUvX - playerUvX * _XOverscan;

            float playerUvY = (GameManager.Instance.PlayerCarGameObject.transform.position.y - GameManager.Instance.TerrainTilemap.origin.y) / GameManager.Instance.TerrainTilemap.size.y;

            // Adjust the u,v coord for overscan
            playerUvY = playerUvY - playerUvY * _YOverscan;

            // Calculate u,v rect with sampling coords at the center of the player
            float playerSamplingX = playerUvX - (Zoom / 2.0f);
            float playerSamplingY = playerUvY - (Zoom / 2.0f);
            playerSamplingX = Mathf.Clamp(playerSamplingX, 0f, 1f);
            playerSamplingY = Mathf.Clamp(playerSamplingY, 0f, 1f);
            _MinimapImage.uvRect = new Rect(playerSamplingX, playerSamplingY, Zoom, Zoom);

            // Calculate all minimap icon positions
            foreach (KeyValuePair<string, MinimapIcon> icon in _MinimapIcons)
            {
                MinimapIcon minimapIcon = icon.Value;

                bool showIcon = true;

                // When this flag is set, the icon is shown while a mission is active and hidden
                // otherwise.
                if ((minimapIcon.Flags & (int)Constants.MinimapIconFlags.ShowOnlyWhenInMission) != 0)
                {
                    showIcon = MissionsManager.Instance.IsOnMission;
                }
                
                // Calculate the u,v offset for the minimap icons
                Vector3 worldPosition = minimapIcon.GetWorldPosition();

                // SentinelVector3 means the icon has no position to show, so it is hidden.
                if (showIcon && worldPosition != Constants.SentinelVector3)
                {
                    minimapIcon.gameObject.SetActive(true);

                    float iconX = (worldPosition.x - GameManager.Instance.TerrainTilemap.origin.x) / GameManager.Instance.TerrainTilemap.size.x;

                    // Adjust the u,v coord for overscan
                    iconX = iconX - iconX * _XOverscan;

                    float iconY = (worldPosition.y - GameManager.Instance.TerrainTilemap.origin.y) / GameManager.Instance.TerrainTilemap.size.y;

                    // Adjust the u,v coord for overscan
                    iconY = iconY - iconY * _YOverscan;

                    // Calculate u,v rect with sampling coords at the center of the icon
                    float iconSamplingX = iconX - (Zoom / 2.0f);
                    float iconSamplingY = iconY - (Zoom / 2.0f);

                    // Calculate the new icon position with regards to the sampling coords
                    Vector2 uvPoint = new Vector2(iconSamplingX, iconSamplingY);
                    Vector2 samplingPoint = new Vector2(playerSamplingX, playerSamplingY);
                    // The player and icon share the same Zoom/2 offset, so only their UV
                    // difference remains. Dividing by the half-window and multiplying by the
                    // radius puts an icon at the window edge exactly on the rim. For example, a
                    // difference of 0.1 at Zoom 0.2 is one radius.
                    Vector2 localPositionRaw = (uvPoint - samplingPoint) * (1.0f / (Zoom / 2.0f)) * _MinimapRadius;

                    // Clamp the icon position to the 'circle'
                    Vector2 constrainedPosition = Vector2.ClampMagnitude(localPositionRaw, _MinimapRadius);
                    minimapIcon.RectTransform.anchoredPosition = constrainedPosition;

                    
                    // For icons with this flag, anything beyond the rim is hidden instead of
                    // pinned.
                    if ((minimapIcon.Flags & (int)Constants.MinimapIconFlags.ShowOnlyWithinCircle) != 0)
                    {
                        showIcon = !(localPositionRaw.magnitude > _MinimapRadius);
                    }

                    if (minimapIcon.ReferenceGameObject != null && (minimapIcon.Flags & (int)Constants.MinimapIconFlags.SyncRotationWithReferenceObject) != 0)
                    {
                        minimapIcon.RectTransform.rotation = minimapIcon.ReferenceGameObject.transform.rotation;
                    }
                }
                else
                {
                    showIcon = false;
                }
                // The final visibility is applied once here, which overrides the SetActive(true)
                // above.
                minimapIcon.gameObject.SetActive(showIcon);
            }
        }
    }

    /// <summary>
    /// Draws the minimap tile on the minimap tilemap.
    /// </summary>
    /// <param name="cellPosition"></param>
    public void DrawMinimapTile(Vector3Int cellPosition, Color colour)
    {
        // TileFlags.None clears the tile's colour lock. Without it, SetColor on the white tile
        // would have no effect.
        GameManager.Instance.MinimapTilemap.SetTile(cellPosition, _MinimapWhiteTile);
        GameManager.Instance.MinimapTilemap.SetTileFlags(cellPosition, TileFlags.None);
        GameManager.Instance.MinimapTilemap.SetColor(cellPosition, colour);
    }
    /// <summary>
    /// Adds an icon to the minimap that is tied to a reference GameObject.
    /// </summary>
    /// <param name="referenceObject">
    /// The reference GameObject of the minimap icon.
    /// </param>
    /// <param name="iconName">
    /// The identifier of the icon.
    /// </param>
    /// <param name="tintColour">
    /// The colour of the icon center.
    /// </param>
    /// <param name="renderSize">
    /// The size of the icon.
    /// </param>
    /// <param name="flags">
    /// The flags to apply to the icon.
    /// </param>
    /// <param name="iconImageSprite">
    /// The optional custom icon center image.
    /// </param>
    public void AddIcon(GameObject referenceObject, string iconName, Color tintColour, Vector2 renderSize, int flags = 0, Sprite iconImageSprite = null)
    {
        // An icon with an existing name is replaced. The old GameObject is destroyed, so names
        // stay unique in the dictionary.
        RemoveIcon(iconName);
        var minimapIconObject = Instantiate(GameController.Instance.MinimapIconPrefab);
        minimapIconObject.name = iconName;
        if (iconImageSprite != null)
        {
            minimapIconObject.GetComponent<Image>().sprite = iconImageSprite;
        }
        minimapIconObject.GetComponent<Image>().color = tintColour;
        minimapIconObject.GetComponent<RectTransform>().sizeDelta = renderSize;
        minimapIconObject.GetComponent<MinimapIcon>().IconName = iconName;
        minimapIconObject.GetComponent<MinimapIcon>().GetPositionFromReferenceGameObject = true;
        minimapIconObject.GetComponent<MinimapIcon>().ReferenceGameObject = referenceObject;
        minimapIconObject.GetComponent<MinimapIcon>().RectTransform = minimapIconObject.GetComponent<RectTransform>();
        minimapIconObject.GetComponent<MinimapIcon>().Flags = flags;
        // Passing false keeps the prefab's local layout relative to the Icons container instead of
        // keeping its world position.
        minimapIconObject.transform.SetParent(_MinimapIconsGameObject.transform, false);
        _MinimapIcons[iconName] = minimapIconObject.GetComponent<MinimapIcon>();
    }

    /// <summary>
    /// Adds an icon to the minimap that is positioned at a constant world position.
    /// </summary>
    /// <param name="worldPosition">
    /// The world position of the minimap icon.
    /// </param>
    /// <param name="iconName">
    /// The identifier of the icon.
    /// </param>
    /// <param name="tintColour">
    /// The colour of the icon center.
    /// </param>
    /// <param name="renderSize">
    /// The size of the icon.
    /// </param>
    /// <param name="flags">
    /// The flags to apply to the icon.
    /// </param>
    /// <param name="iconImageSprite">
    /// The optional custom icon center image.
    /// </param>
    public void AddIcon(Vector3 worldPosition, string iconName, Color tintColour, Vector2 renderSize, int flags = 0, Sprite iconImageSprite = null)
    {
        RemoveIcon(iconName);
        var minimapIconObject = Instantiate(GameController.Instance.MinimapIconPrefab);
        minimapIconObject.name = iconName;
        if (iconImageSprite != null)
        {
            minimapIconObject.GetComponent<Image>().sprite = iconImageSprite;
        }
        minimapIconObject.GetComponent<Image>().color = tintColour;
        minimapIconObject.GetComponent<RectTransform>().sizeDelta = renderSize;
        minimapIconObject.GetComponent<MinimapIcon>().IconName = iconName;
        minimapIconObject.GetComponent<MinimapIcon>().GetPositionFromReferenceGameObject = false;
        minimapIconObject.GetComponent<MinimapIcon>().IconPosition = worldPosition;
        minimapIconObject.GetComponent<MinimapIcon>().RectTransform = minimapIconObject.GetComponent<RectTransform>();
        minimapIconObject.GetComponent<MinimapIcon>().Flags = flags;
        minimapIconObject.transform.SetParent(_MinimapIconsGameObject.transform, false);
        _MinimapIcons[iconName] = minimapIconObject.GetComponent<MinimapIcon>();
    }

    /// <summary>
    /// Removes the minimap icon with the given identifier.
    /// </summary>
    /// <param name="iconName">
    /// The identifier of the icon.
    /// </param>
    public void RemoveIcon(string iconName)
    {
        // Removing a name that is not present does nothing.
        if (_MinimapIcons.ContainsKey(iconName))
        {
            Destroy(_MinimapIcons[iconName].RectTransform.gameObject);
            _MinimapIcons.Remove(iconName);
        }
    }

    /// <summary>
    /// Initiates a zoom animation for the map.
    /// </summary>
    /// <param name="zoomStart">
    /// The zoom level to animate from.
    /// </param>
    /// <param name="zoomTarget">
    /// The zoom level to animate to.
    /// </param>
    /// <param name="duration">
    /// The animation duration (in ms).
    /// </param>
    public void AnimateZoom(float zoomStart, float zoomTarget, float duration)
    {
        // Zoom is set to zoomStart immediately, so the map jumps there before easing. Duration is
        // in milliseconds, to match UpdateZoom.
        Zoom = zoomStart;
        _ZoomStart = zoomStart;
        _ZoomTarget = zoomTarget;
        _ZoomAnimationDuration = duration;
        _ZoomAnimationTimeElapsed = 0f;
    }
    
    /// <summary>
    /// Returns the stitched together Texture2D of the complete area image capture.
    /// </summary>
    private Texture2D GetFullMinimapImageTexture()
    {
        try
        {
            // Setup a fixed size for a capture window
            _CameraHeight = 30f;
            _CameraWidth = _CameraHeight * _ReferenceCamera.aspect;
            _ReferenceCamera.orthographic = true;
            _ReferenceCamera.backgroundColor = Color.clear;

            // Calculate how many iterations we'll need
            _XIterations = Convert.ToInt32(Math.Ceiling(GameManager.Instance.TerrainTilemap.size.x / _CameraWidth));
            _YIterations = Convert.ToInt32(Math.Ceiling(GameManager.Instance.TerrainTilemap.size.y / _CameraHeight));
            _FullTextureSize = new Size(_SingleTextureSize.Width * _XIterations, _SingleTextureSize.Height * _YIterations);

            if (CreateFullTextures())
            {
                // Create one image from all the texture positions
                Texture2D combinedTexture = new Texture2D(_SingleTextureSize.Width * _XIterations, _SingleTextureSize.Height * _YIterations);

                // Copy each captured texture into the combined image
                int count = 0;
                // This walks x outer and y inner, the same order in which CreateFullTextures
                // appends captures. Changing either loop order would place tiles in the wrong
                // cells. The captures are destroyed and cleared once copied.
                for (int xPos = 0; xPos < (_SingleTextureSize.Width * _XIterations); xPos += _SingleTextureSize.Width)
                {
                    for (int yPos = 0; yPos < (_SingleTextureSize.Height * _YIterations); yPos += _SingleTextureSize.Height)
                    {
                        combinedTexture.SetPixels(xPos, yPos, _SingleTextureSize.Width, _SingleTextureSize.Height, _FullTextures[count].GetPixels());
                        combinedTexture.Apply();
                        count++;
                    }
                }

                _FullTextures.ForEach(texture => Destroy(texture));
                _FullTextures.Clear();

                _XOverscan = 0f;
                _YOverscan = 0f;

                // Calculate downscale caused by overshoot
                if (GameManager.Instance.TerrainTilemap.size.x % _CameraWidth != 0f)
                {
                    float xOverscan = _CameraWidth - GameManager.Instance.TerrainTilemap.size.x % _CameraWidth;
                    _XOverscan = (_SingleTextureSize.Width / _CameraWidth) * xOverscan * (1.0f / (_SingleTextureSize.Width * _XIterations));
                }
                if (GameManager.Instance.TerrainTilemap.size.y % _CameraHeight != 0f)
                {
                    float yOverscan = _CameraHeight - GameManager.Instance.TerrainTilemap.size.y % _CameraHeight;
                    _YOverscan = (_SingleTextureSize.Height / _CameraHeight) * yOverscan * (1.0f / (_SingleTextureSize.Height * _YIterations));
                }

                return combinedTexture;
            }
            else
            {
                Debug.LogError($"ERROR: Failed to perform mini-map detail pass, returning null.");
                return null;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"ERROR: Exception occurred when getting full mini-map image texture. The exception is: {ex}");
            return null;
        }
    }

    /// <summary>
    /// This converts each pixel to its average grey and multiplies it by the tint. Results equal to
    /// opaque black become transparent, so the clear background drops out and lower layers can show
    /// through when combined.
    /// </summary>
    private Texture2D GetCameraImageTextureTinted(Color tintColour)
    {
        // Render the camera
        _ReferenceCamera.Render();

        // Create image from camera render
        Texture2D image = new Texture2D(_SingleTextureSize.Width, _SingleTextureSize.Height);
        image.ReadPixels(new Rect(0, 0, _SingleTextureSize.Width, _SingleTextureSize.Height), 0, 0);
        image.Apply();

        // Read all pixel colours
        Color[] allPixels = image.GetPixels();
        List<Color> tintedPixels = new List<Color>();

        // Create grayscale pixels
        foreach (Color pixel in allPixels)
        {
            float grayScaleValue = (pixel.r + pixel.b + pixel.g) / 3.0f;
            Color grayScalePixel = new Color(grayScaleValue, grayScaleValue, grayScaleValue, 1.0f);
            Color tintedPixel = grayScalePixel * tintColour;
            if (tintedPixel == Color.black)
            {
                tintedPixel = Color.clear;
            }
            tintedPixels.Add(tintedPixel);
        }

        image.SetPixels(tintedPixels.ToArray());
        image.Apply();
        return image;
    }

    /// <summary>
    /// Any pixel that is not fully Color.clear becomes solidColour, so roads are drawn flat
    /// whatever their tile art looks like.
    /// </summary>
    private Texture2D GetCameraImageTextureSolid(Color solidColour)
    {
        // Render the camera
        _ReferenceCamera.Render();

        // Create image from camera render
        Texture2D image = new Texture2D(_SingleTextureSize.Width, _SingleTextureSize.Height);
        image.ReadPixels(new Rect(0, 0, _SingleTextureSize.Width, _SingleTextureSize.Height), 0, 0);
        image.Apply();

        // Read all pixel colours
        Color[] allPixels = image.GetPixels();
        List<Color> solidPixels = new List<Color>();

        // Create solid pixels
        foreach (Color pixel in allPixels)
        {
            if (pixel != Color.clear)
            {
                solidPixels.Add(solidColour);
            }
            else
            {
                solidPixels.Add(Color.clear);
            }
        }

        image.SetPixels(solidPixels.ToArray());
        image.Apply();
        return image;
    }

    /// <summary>
    /// Internal method for creating the individual texture captures.
    /// </summary>
    /// <returns></returns>
    private bool CreateFullTextures()
    {
        // Grab environment colours from ColoursManager
        Color buildingTintColour = ColoursManager.Instance.Colours["MinimapBuilding"].Colour;
        Color roadSolidColour = ColoursManager.Instance.Colours["MinimapRoad"].Colour;
        Color terrainColour = ColoursManager.Instance.Colours["MinimapTerrain"].Colour;

        // Half a window is added so the first capture's view starts at the tilemap origin rather
        // than being centred on it.
        float xOffset = GameManager.Instance.TerrainTilemap.origin.x + (_CameraWidth / 2.0f);
        float yOffset = GameManager.Instance.TerrainTilemap.origin.y + (_CameraHeight / 2.0f);

        for (int xIteration = 0; xIteration < _XIterations; xIteration++)
        {
            for (int yIteration = 0; yIteration < _YIterations; yIteration++)
            {
                _ReferenceCamera.transform.position = new Vector3(xIteration * _CameraWidth + xOffset, yIteration * _CameraHeight + yOffset, _ReferenceCamera.transform.position.z);
                _ReferenceCamera.orthographicSize = _TextureOrthoZoom;
                // Each layer is captured separately so the two can be coloured differently. Both
                // layers must exist, because NameToLayer returns -1 for unknown names.
                _ReferenceCamera.cullingMask = 1 << LayerMask.NameToLayer("Buildings");
                Texture2D buildingsImage = GetCameraImageTextureTinted(buildingTintColour);

                _ReferenceCamera.cullingMask = 1 << LayerMask.NameToLayer("Roads");
                Texture2D roadsImage = GetCameraImageTextureSolid(roadSolidColour);

                List<Color> buildingPixels = buildingsImage.GetPixels().ToList();
                List<Color> roadsPixels = roadsImage.GetPixels().ToList();
                List<Color> combinedPixels = new List<Color>();

                for (int i = 0; i < buildingPixels.Count; i++)
                {
                    // Buildings are drawn over roads, and roads over terrain. Pixel i matches in
                    // both lists because both captures use the same camera position and texture
                    // size.
                    if (buildingPixels[i] != Color.clear)
                    {
                        combinedPixels.Add(buildingPixels[i]);
                    }
                    else if (roadsPixels[i] != Color.clear)
                    {
                        combinedPixels.Add(roadsPixels[i]);
                    }
                    else
                    {
                        combinedPixels.Add(terrainColour);
                    }

                }

                Texture2D combinedTexture = new Texture2D(buildingsImage.width, buildingsImage.height);
                combinedTexture.SetPixels(combinedPixels.ToArray());
                combinedTexture.Apply();
                _FullTextures.Add(combinedTexture);
                Destroy(buildingsImage);
                Destroy(roadsImage);
            }
        }
        return true;
    }

    private Dictionary<string, MinimapIcon> GetIcons()
    {
        var iconsInGame = new Dictionary<string, MinimapIcon>();
        if (_MinimapIconsGameObject != null)
        {
            foreach (Transform icon in _MinimapIconsGameObject.transform.GetAllChildren())
            {

                var iconComponent = icon.gameObject.GetComponent<MinimapIcon>();
                if (iconComponent != null)
                {
                    // Icons are keyed by GameObject name. If two children share a name, the later
                    // one wins.
                    iconsInGame[icon.gameObject.name] = iconComponent;
                }
            }
        }
        return iconsInGame;
    }

    private void UpdateZoom()
    {
        // The duration and elapsed time are in milliseconds. With a duration of 0 the check fails
        // at once, and Zoom snaps to the target.
        if (_ZoomAnimationTimeElapsed < _ZoomAnimationDuration)
        {
            _ZoomAnimationTimeElapsed += Time.deltaTime * 1000f;
            Zoom = Mathf.Lerp(_ZoomStart, _ZoomTarget, _ZoomAnimationTimeElapsed / _ZoomAnimationDuration);
        }
        else
        {
            Zoom = _ZoomTarget;
        }
    }
}
