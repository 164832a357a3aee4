/*
 * Builds lip-sync morph animations from a sequence of articulations. ProcessSuprasegmentals folds
 * suprasegmental entries into the sound before them. ToMorphAnimation turns the result into one
 * timeline per distinct morph, with ramp-up, hold and ramp-down keys. ScaleTime stretches the
 * finished clip. Add merges keys that fall on the same time, so neighbouring sounds can share
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyvanix.Dornetro;

namespace Cyvanix.Dornetro {
  public static class DornetroPhoneticsHelper {
    /// <summary>
    /// Keys closer than epsilon to time count as one key, so the weights add up. A new key is
    /// appended at the end of Items, not sorted in. Returns the timeline so calls can chain.
    /// </summary>
    public static AnimationTimeline<MorphKey> Add(this AnimationTimeline<MorphKey> timeline, float time, float weight, float epsilon = 0.00001f) {
      var key = timeline.Items.FirstOrDefault(i => Mathf.Abs(i.Time - time) < epsilon);
      if (key != null) {
        key.Weight += weight;
      } else {
        timeline.Items.Add(new MorphKey() {
          Time = time,
          Weight = weight,
        });
      }

      return timeline;
    }

    /// <summary>
    /// Works in place: Duration and every key time in both kinds of timeline are multiplied, so a
    /// scale of 2 doubles the clip length.
    /// </summary>
    public static Animation ScaleTime(this Animation animation, float scale) {
      animation.Duration *= scale;
      animation.Items._(items => {
        foreach (var i in items.SelectMany(i => i.Items)) {
          i.Time *= scale;
        }
      });
      animation.MorphItems._(items => {
        foreach (var i in items.SelectMany(i => i.Items)) {
          i.Time *= scale;
        }
      });
      return animation;
    }

    public static Animation ToMorphAnimation(this IEnumerable<Articulation> articulations, float transitionDuration) {
      if (transitionDuration < 0) {
        throw new ArgumentOutOfRangeException("transitionDuration must be greater than zero.");
      }
      // Create animation timeline for morph.
      var dict = articulations
        .SelectMany(i => i.MorphWeights)
        .Select(i => i.Morph)
        .Where(i => i != null)
        .Distinct()
        .Select(i => new AnimationTimeline<MorphKey>() {
          Name = i,
          Items = new List<MorphKey>(),
        })
        .ToDictionary(i => i.Name);
      var origin = 0f;
      foreach (var i in articulations) {
        // Each sound holds for at least transitionDuration. With 0.1 and sounds of 0.2 and 0.3,
        // the keys fall at 0, 0.1, 0.3, 0.4, then 0.3, 0.4, 0.7, 0.8, and origin ends at 0.7.
        var duration = Mathf.Max(i.Duration, transitionDuration);
        foreach (var j in i.MorphWeights.Where(w => w.Morph != null)) {
          var tl = dict[j.Morph];
          // The next sound's zero key lands on this hold-end key, and its ramp-up lands on this
          // ramp-down. Add sums them, so a morph used by adjacent sounds blends without dipping to
          // zero.
          tl.Add(origin, 0).Add(origin + transitionDuration, j.Weight).Add(origin + transitionDuration + duration, j.Weight).Add(origin + transitionDuration + duration + transitionDuration, 0);
        }
        origin += transitionDuration + duration;
      }
      // A morph first used after the opening sound gets a default-constructed key in front of its
      // first key.
      foreach (var i in dict.Values) {
        var first = i.Items.FirstOrDefault();
        if (first == null || first.Time != 0) {
          i.Items.Insert(0, new MorphKey());
        }
      }
      return new Animation() {
        Items = new List<AnimationTimeline<AnimationKey>>(),
        MorphItems = dict.Values.ToList(),
        // Ends with the last sound's ramp-down key, so the mouth is closed when the clip ends.
        Duration = origin + transitionDuration,
      };
    }

    /// <summary>
    /// Runs eagerly and changes Duration on the kept articulations. Suprasegmentals at the very
    /// start have nothing to attach to and are dropped.
    /// </summary>
    public static IEnumerable<Articulation> ProcessSuprasegmentals(this IEnumerable<Articulation> sequence) {
      return sequence.Aggregate(new List<Articulation>(), (list, i) => {
        if (i.Category == PhoneticSymbolCategory.Suprasegmental) {
          if (list.Any()) {
            list.Last().Duration += i.Duration;
          }
        } else {
          list.Add(i);
        }
        return list;
      });
    }
  }
}
