/*
 * Walks a character along a list of route nodes one segment at a time with iTween, turning it to
 * face each segment's horizontal direction. Go starts the walk, and each tween's completion
 * callback drops the reached node and starts the next. When the list empties, the character goes
 * idle and the callback fires. Update meanwhile rescales the character by its vertical progress
 * toward the current node.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameQuest_Person : MonoBehaviour {
    public Animator animator;
    public float speed;
    public AudioClip walkSound;

    private Action<GameQuest_Person> onGoComplete;
    private List<Node> route;
    private float fromY = -1f;

    void Awake() {
        if (animator == null) {
            animator = gameObject.GetComponent<Animator>();
        }
        SetTrigger("idle");
    }

    public void SetScale(float scale) {
        // Keeps the sign of x so the facing set by GoTo survives rescaling.
        transform.localScale = new Vector3(Mathf.Sign(transform.localScale.x) * scale, scale, scale);
    }

    public void SetTrigger(string trigger) {
        animator.SetTrigger(trigger);
    }

    public bool IsWalking() {
        return route != null && route.Count > 0;
    }

    public void Go(List<Node> route, Action<GameQuest_Person> onGoComplete) {
        this.route = route;
        this.onGoComplete = onGoComplete;
        SetTrigger("walk");
        GoTo(route[0].point, route[0].scale);
    }

    void GoTo(Vector3 pos, Vector3 scale) {
        Vector3 posDif = pos - transform.position;
        float time = posDif.magnitude / speed;
        transform.localScale = new Vector3(Mathf.Sign(posDif.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        scale = new Vector3(Mathf.Sign(transform.localScale.x) * scale.x, scale.y, scale.z);
        // Start height lets Update measure vertical progress along this segment.
        fromY = transform.position.y;
        // iTween calls the completion method by name, so this string must match it exactly.
        iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", time, "easetype", "linear", "oncomplete", "GoToCOmplete"));
    }

    void GoToCOmplete() {
        if (route != null) {
            if (route.Count > 0) {
                // Consumes the caller's list in place.
                route.RemoveAt(0);
            }
            if (route.Count > 0) {
                GoTo(route[0].point, route[0].scale);
            } else {
                SetTrigger("idle");
                if (onGoComplete != null) {
                    onGoComplete.Invoke(this);
                }
            }
        }
    }

    void Update() {
        if (route != null && route.Count > 0) {
            float dif = route[0].point.y - fromY;
            // Flat segments would divide by zero, so scale is left unchanged.
            if (dif != 0f) {
                float currDif = route[0].point.y - transform.position.y;
                // With fromY 0, target y 10, current y 5, scale y 1 and target scale y 2, the
                // factor is 0.5, giving 1.5.
                float scale = transform.localScale.y + ((route[0].scale - transform.localScale) * (1f - currDif / dif)).y;
                SetScale(scale);
            }
        }
    }
}
