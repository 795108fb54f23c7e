/*
 * String constants naming the two outcomes of an Instagram post, success and failure.
 */
using UnityEngine;

public class InstagramEvents {

	public const string POST_SUCCEEDED = "post_succeeded";
	public const string POST_FAILED = "post_failed";
}
