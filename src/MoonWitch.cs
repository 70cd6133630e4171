/*
 * Runs a sprite across a fixed path. After a random 3 to 6 second wait it spawns on one of two
 * points, flips its x scale and slides seven units a second, then restarts with a new wait and
 * side.
 */
using UnityEngine;

public class MoonWitch : MonoBehaviour {
  int dir;
  int start_time = 999;
  float timer;

  Transform trans;
  Vector3 spawn_pos_right = new Vector3(-0.43f, 0.97f, 0.5f); //right
  Vector3 spawn_pos_left = new Vector3(0.055f, 1.13f, 0.5f); //left

  void Start() {
    trans = transform;
    StartWitch();
  }

  void StartWitch() {
    Vector3 local_scale = trans.localScale;
    timer = 0f;
    start_time = Random.Range(3, 7);
    if(Random.Range(0, 100) < 50) {
      dir = -1;
      local_scale.x = Mathf.Abs(local_scale.x);
      trans.localPosition = spawn_pos_right;
    } else {
      dir = 1;
      local_scale.x = -Mathf.Abs(local_scale.x);
      trans.localPosition = spawn_pos_left;
    }
    trans.localScale = local_scale;
  }

  void Update() {
    if(timer > start_time) {
      // It keeps moving until x passes the other spawn point. With dir -1 it starts at -0.43 and
      // runs while x is below 0.055.
      if(dir == -1 && trans.localPosition.x < spawn_pos_left.x || dir == 1 && trans.localPosition.x > spawn_pos_right.x) {
        trans.Translate(trans.right * 7 * dir * Time.deltaTime);
      } else {
        StartWitch();
      }
    }
    timer += Time.deltaTime;
  }
}
