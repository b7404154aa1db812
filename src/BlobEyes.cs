using UnityEngine;
using System.Collections;

/// <summary>
/// Basic follow eyes. Gives the impression of blob eyes being looking at focused object
/// </summary>
public class BlobEyes : Updater
{
	
	private SpriteRenderer m_SpriteRenderer;			// The sprite renderer for the blob eyes (Self)
	public Sprite openedEyes;			// Opened blob eyes sprite
	public Sprite closedEyes;			// Closed blob eyes sprite
    public GameObject m_PupilLeft;		// Left iris obkect
	public GameObject m_PupilRight;		// Right iris object

	public Transform targetObject;		// Target object for the blob eyes to follow
	/// <summary>
	/// Only scales the offset in wander mode; follow mode uses lookFilterFactor instead.
	/// </summary>
	public float eyeRadius = 0.1f;		// Radius of the eyeballs
	public float eyesSpeed;				// Speed of the alignment of eyes

	private Vector3 m_LookDirection;	// The look direction of the eyes
	private Vector3 m_PupilLeftCentre;	// Left eye centre
	private Vector3 m_PupilRightCentre;	// Right eye centre

	private Vector3 desiredLookDirection;	// Desired direction

	public bool animationBlink;				// Blinking is handled by an animation, not by this script

	/// <summary>
	/// Also used as the largest pupil offset when following a target.
	/// </summary>
	private float lookFilterFactor = 0.1F;	// Look ratio
	
    /// <summary>
    /// The repeat interval is drawn once per enable, between 2 and 3 seconds, and the first call is
    /// made with no delay.
    /// </summary>
    private void OnEnable()
    {
        // Start picking random look directions and blinking
        InvokeRepeating("GetRandomDir", 0, Random.Range(2f, 3f));
        // Making sure it's only updating when nessecary
        UpdateManager.Instance.RegisterUpdater(this, true, false, false);
    }

    private void OnDisable()
    {
        // Stopping all coroutines and invoke
        CancelInvoke();
        // Stopping coroutines here can end a blink before it reopens the eyes.
        StopAllCoroutines();

        // Unregistering it's functions
        UpdateManager.Instance.UnregisterUpdater(this, true, false, false);
    }

    /// <summary>
    /// The pupils' starting local positions become the centres that every look offset is measured
    /// from.
    /// </summary>
    private void Start ()
	{
		m_SpriteRenderer = GetComponent<SpriteRenderer>();
		m_PupilLeftCentre = m_PupilLeft.transform.localPosition;
		m_PupilRightCentre = m_PupilRight.transform.localPosition;
		desiredLookDirection = Vector2.zero;
	}

    /// <summary>
    /// Update method for the Updater Class. Updates on FrameUpdate
    /// </summary>
    public override void UpdateMe()
    {
        // If there's a target object to follow
        if (targetObject != null)
        {
            // Converting the direction
            desiredLookDirection = transform.InverseTransformDirection((targetObject.position - transform.position));

            // Resizing the look direction
            desiredLookDirection = Vector3.ClampMagnitude(desiredLookDirection, lookFilterFactor);
            // Lerping the iris position to the target position
            m_PupilLeft.transform.localPosition = Vector3.Lerp(m_PupilLeft.transform.localPosition, m_PupilLeftCentre + desiredLookDirection, Time.deltaTime*eyesSpeed);
            // A target 3 units to the right gives an offset of (0.1, 0, 0). Lerp clamps its factor
            // to 1, so a large eyesSpeed makes the pupils snap.
            m_PupilRight.transform.localPosition = Vector3.Lerp(m_PupilRight.transform.localPosition, m_PupilRightCentre + desiredLookDirection, Time.deltaTime * eyesSpeed);
        }
        else
        {
            // Normalizing the desired look direction
            desiredLookDirection.Normalize();
            // Filtering current look direction.x towards desired look direction.x
            m_LookDirection.x = m_LookDirection.x * (1f - lookFilterFactor) + desiredLookDirection.x * lookFilterFactor;
            // Filtering current look direction.y towards desired look direction.y
            m_LookDirection.y = m_LookDirection.y * (1f - lookFilterFactor) + desiredLookDirection.y * lookFilterFactor;
            // Lerping the iris position to the target position
            m_PupilLeft.transform.localPosition = Vector3.Lerp(m_PupilLeft.transform.localPosition, m_PupilLeftCentre + m_LookDirection * eyeRadius, Time.deltaTime * eyesSpeed);
            // Each frame moves the look 10% of the way to the normalized target, so 0 heads to 1
            // as 0.1, 0.19, 0.271. Pupils settle eyeRadius from centre.
            m_PupilRight.transform.localPosition = Vector3.Lerp(m_PupilRight.transform.localPosition, m_PupilRightCentre + m_LookDirection * eyeRadius, Time.deltaTime * eyesSpeed);
        }

    }

    /// <summary>
    /// In follow mode this direction is replaced on the next update, but the blink still happens.
    /// </summary>
    private void GetRandomDir()
    {
        // Getting a new random look dir
        desiredLookDirection = Random.insideUnitCircle;
        // Blink
        if (!animationBlink)
        {
            StartCoroutine(Blink());
        }
    }

    // Blinking coroutine
    private IEnumerator Blink()
	{
		// Closing the eyes
		m_PupilLeft.SetActive(false);
		// Pupils are hidden for 0.1 to 0.15 seconds while the closed sprite shows.
		m_PupilRight.SetActive(false);
		m_SpriteRenderer.sprite = closedEyes;
        // Yield for some time
        yield return new WaitForSeconds(Random.Range(0.1f, 0.15f));
        // Opening the eyes again
        m_PupilLeft.SetActive(true);
        m_PupilRight.SetActive(true);
        m_SpriteRenderer.sprite = openedEyes;
    }
}
