/*
 * Friend NPC that greets the Blob and records itself as a new friend. When the Blob enters its
 * trigger, it shows the callout's meet text, plays SayHello and points its eyes at the Blob. If
 * the friend is still locked, it also raises OnNewFriendEnter with the matching expression lines
 * and picture data, then saves the friend as unlocked, so the event fires only on the first
 * meeting. While the game is neither paused nor completed, UpdateMe turns a fresh tap on this
 * friend's own box collider into a random callout line and a random sound.
 */
using UnityEngine;

public class NewFriend : Updater
{
    public static event Callback<string[], PictureProperties, MyFriendsManager.FriendType> OnNewFriendEnter;

    public MyFriendsManager.FriendType friendType;
    public FriendsExpressions friendsExpressions;
    public PictureProperties friendPictureProperties;

    public NPCCallout npcCallout;

    public AudioClip[] randomSounds;

    private BoxCollider _boxCollider;

    private int _layerForTap;

    private BlobEyes _blobEyes;

    private Animator _animator;

    private AudioSource _audioSource;

    private void Start()
    {
        // The mask holds the OnlyPlayerCollision layer bit, with bit 0 (the Default layer)
        // cleared.
        _layerForTap = (1 << LayerMask.NameToLayer("OnlyPlayerCollision")) & ~1;

        _boxCollider = GetComponent<BoxCollider>();

        // The search includes inactive children; a friend without eyes leaves _blobEyes null,
        // which the trigger handlers check.
        _blobEyes = GetComponentInChildren<BlobEyes>(true);

        _animator = GetComponentInChildren<Animator>();

        _audioSource = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        UpdateManager.Instance.RegisterUpdater(this, true, false, false);
    }

    private void OnDisable()
    {
        UpdateManager.Instance.UnregisterUpdater(this, true, false, false);
    }

    public override void UpdateMe()
    {
        if (GameMenuBehaviour.Instance.Paused || GameMenuBehaviour.Instance.IsLevelCompleted)
        {
            return;
        }

        // Only one or two touches are handled; with three or more, every tap is ignored.
        if (Input.touchCount != 0 && Input.touchCount < 3)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var ray = Camera.main.ScreenPointToRay(Input.touches[i].position);

                RaycastHit hit;

                // Only the first frame of a touch counts, and only within 20 units, so holding a
                // finger down does not repeat the greeting.
                if (Input.touches[i].phase == TouchPhase.Began && Physics.Raycast(ray, out hit, 20f, _layerForTap))
                {
                    // The collider must be this friend's own collider, not just any collider
                    // tagged Friend, so tapping one friend never greets another.
                    if (hit.collider.CompareTag("Friend") && (BoxCollider)hit.collider == _boxCollider)
                    {
                        MeetCat(false);

                        if (randomSounds.Length != 0)
                        {
                            // The integer Random.Range excludes its upper bound, so any index from
                            // 0 to Length - 1 can be picked.
                            _audioSource.PlayOneShot(randomSounds[Random.Range(0, randomSounds.Length)]);
                        }
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            MeetCat();

            if (_blobEyes != null)
            {
                _blobEyes.targetObject = other.transform;
            }

            if (!MyFriendsManager.Instance.IsFriendUnlocked(friendType))
            {
                if (OnNewFriendEnter != null)
                {
                    // FriendProperties is a struct: when no entry matches friendType, Array.Find gives
                    // an empty entry, and the dialog gets null lines.
                    OnNewFriendEnter(System.Array.Find(friendsExpressions.friendsProperties, (FriendProperties fe) => { return fe.friendType == friendType; })
                        .characterExpressions, friendPictureProperties, friendType);
                }

                // Saving comes after the event, and the unlock check above then skips this block
                // on every later entry.
                MyFriendsManager.Instance.SaveNewFriend(friendType);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Blob") && _blobEyes != null)
        {
            _blobEyes.targetObject = null;
        }
    }

    /// <summary>
    /// Trigger entries use the default and show the meet text; taps pass false and get a random
    /// line.
    /// </summary>
    private void MeetCat(bool meet = true)
    {
        if (meet)
        {
            npcCallout.ShowMeetText();
        }
        else
        {
            npcCallout.ShowRandomText();
        }

        if (_animator != null)
        {
            _animator.SetTrigger("SayHello");
        }
    }
}
