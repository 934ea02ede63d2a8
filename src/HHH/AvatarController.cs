using Godot;

namespace HHH;

/**
 * Controls the avatar of the player, 
 * pretty much just camera at the moment
 * @called-by World Scene
 */
public partial class AvatarController : Camera2D
{
    // References to the world generator and the avatar instance
    private WorldGenerator worldGen;

    private Avatar avatar;
        // ui to uncapture controls if a menu is open
    // (in the future, probably just post menu open)
    private UI ui;
        // Player velocity
    private Vector2 velocity = new();
        // Maximum zoom (x and y are treated as a scalar, so can't use
        // sclaar max value)
    private float maxZoom = 1.25f;
        // Zoom locking (to keep camera within chunk territory)
    public bool EnableZoomLock = false;


    /// <summary>
    /// This single shared item instance is added by P and removed by O.
    /// </summary>
    private Item debugItem = new()
            {
                DisplayName = "Debug Item",
                Encumbrance = 1,
                Texture = GD.Load<Texture2D>("res://assets/items/thing.png"),
                Color = Colors.White
            };


    public override void _Ready()
    {
        worldGen = Program.Inject<WorldGenerator>();
        avatar = Program.Inject<Avatar>();
        ui = Program.Inject<UI>();
        // Limits are recomputed whenever the seed changes, and are set once now in case the world
        // is already generated.
        if(worldGen != null)
            worldGen.OnSeedChanged += SetCameraLimits;
        SetCameraLimits();
    }

    /**
     * Processes zoom controls, camera position, and locomotive controls
     */
    public override void _Process(double delta)
    {
        // if the avatar menu is not open, we want to process zooming 
        if(ui?.GetMenu() is not AvatarMenu)
        {
            // Zoom is ignored while AvatarMenu is current, so scroll input is left to that menu.
            ProcessZoom();
        }
        // if the avatar has a subject, do movement/position processing
        if(avatar?.Subject != null)
        {
            // Velocity is set before the camera follows the subject's current position.
            _ProcessLocomotionControls(delta);
            ProcessCameraPosition();
            if(Input.IsActionJustReleased("P"))
            {
                debugItem.Container = avatar.Inventory;
                avatar.Inventory.AddItem(debugItem);
            }
            if(Input.IsActionJustReleased("O"))
            {
                avatar.Inventory.RemoveItem(debugItem);
                avatar.Inventory.PrintInventory();
            }
            if(Input.IsActionPressed("leftShift"))
            {
                avatar.Subject.IsRunning = true;
            }
            else
            {
                avatar.Subject.IsRunning = false;
            }
        }

        

    }

    /**
     * Sets the position of the camera to the subject
     */
    public void ProcessCameraPosition()
    {
        if(avatar?.Subject != null)
        {
            Position = avatar.Subject.Position;
        }
    }

    /**
     * Sets the limits for the camera so that the player cannot see void
     */
    private void SetCameraLimits()
    {
        // if the world generator is not null, we can prevent the player from
        // seeing out of bounds
        if(worldGen != null)
        {
            // set the top to zero
            LimitTop = 0;
            // The world height in pixels is SizeInChunks.Y times 32 times 32, so 10 chunks give a
            // bottom of 10240.
            LimitBottom = worldGen.SizeInChunks.Y*32*Constants.TileSize;
            // if set to, prevent circumnigation by directly setting camera left/right limits
            if (worldGen.PreventCirumnavigation)
            {
                LimitLeft = 0;
                // Left and right stay unset when circumnavigation is allowed, so the camera can
                // scroll horizontally without bounds.
                LimitRight = worldGen.SizeInChunks.X*32*Constants.TileSize;
                
            }
        } 
    }

    /**
     * Checks to see if the zoom keys are pressed and if so, zooms appropriately
     */
    public void ProcessZoom()
    {
        // Handles Zoom Buttons
        if (Input.IsActionJustReleased("scrollDown"))
            if(!EnableZoomLock || Zoom.X > maxZoom)
                Zoom *= 0.75f;
        // Zooming in multiplies by 1.5 and zooming out by 0.75, so the two steps are not inverses:
        // 1 then 1.5 then 1.125.
        if (Input.IsActionJustReleased("scrollUp"))
            if(!EnableZoomLock || Zoom.X < 4)
            Zoom *= 1.5f;
    }

    /**
     * Processes locomotive controls in the world, up/down/left/right
     */
    public void _ProcessLocomotionControls(double delta)
    {
            // reset velocity
            velocity = Vector2.Zero;
            // assuming there is a subject
            if(avatar?.Subject != null)
            {
                // set velocity according to the keys pressed
                if (Input.IsActionPressed("up"))
                {
                    velocity += Vector2.Up;
                }
                if (Input.IsActionPressed("down"))
                {
                    velocity += Vector2.Down;
                }
                if (Input.IsActionPressed("left"))
                {
                    velocity += Vector2.Left;
                }
                if (Input.IsActionPressed("right"))
                {
                    velocity += Vector2.Right;
                }
                // the subject's velocity is equal to the avatar's velocity
                avatar.Subject.Velocity = velocity.Normalized();
        }
    }
}
