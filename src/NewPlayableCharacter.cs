/*
 * Playable character waiting in a level to be unlocked; on Awake it destroys its object if its
 * character type is already unlocked. When the Blob enters its trigger while the character is
 * still locked, it raises OnNewCharacterEnter with its expressions and picture data, unlocks the
 * type and disables its box collider. Taps that hit that collider show a random callout line.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewPlayableCharacter : Updater
{
    public static event Callback<CharacterExpressions, PictureProperties> OnNewCharacterEnter;

    public NPCCallout npcCallout;
    public CharacterExpressions characterExpressions;
    public PictureProperties pictureProperties;

    private BoxCollider _boxCollider;

    private LayerMask _layer;

    private void Awake()
    {
        if (CharacterSelectController.Instance.IsCharacterUnlocked(characterExpressions.characterType))
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        UpdateManager.Instance.RegisterUpdater(this, true, false, false);
    }

    private void OnDisable()
    {
        UpdateManager.Instance.UnregisterUpdater(this, true, false, false);
    }

    private void Start()
    {
        _layer = (1 << LayerMask.NameToLayer("OnlyPlayerCollision")) & ~1;

        _boxCollider = GetComponent<BoxCollider>();
    }

    public override void UpdateMe()
    {
        // Unlike NewFriend, every frame of a touch counts, not only its first, and the ray has no
        // length limit; with zero touches the loop simply does not run.
        if (Input.touchCount < 3)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var ray = Camera.main.ScreenPointToRay(Input.touches[i].position);

                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, Mathf.Infinity, _layer))
                {
                    if (hit.collider.CompareTag("Friend") && (BoxCollider)hit.collider == _boxCollider)
                    {
                        npcCallout.ShowRandomText();
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob") && !CharacterSelectController.Instance.IsCharacterUnlocked(characterExpressions.characterType))
        {
            if (OnNewCharacterEnter != null)
            {
                OnNewCharacterEnter(characterExpressions, pictureProperties);
            }

            CharacterSelectController.Instance.UnlockCharacter(characterExpressions.characterType);

            // A disabled collider is not hit by raycasts, so taps stop producing lines once the
            // character is unlocked.
            _boxCollider.enabled = false;
        }
    }
}
