/*
 * Steps camera image effects from the standard-assets package, nested in gameSystem. Each
 * ImageEffect subclass wraps one effect, and Init reads a mode, a target value and a step count
 * from an int array. Effects in the static _list are run once by each Draw call, which then drops
 * those that have finished. Twirl, Bloom, Vignette and Vortex move their effect's value linearly
 * to the target over that many Draw calls, while SepiaTone only switches its effect on or off.
 * KATAMUKI_KEY and MenuChartData are plain data holders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class gameSystem
{
	public class KATAMUKI_KEY
	{
		public KATAMUKI		_katamuki_key_pos;
		public KATAMUKI		_katamuki_key_pos_old;
		public KATAMUKI		_katamuki_key_move_spd;

		public long			_katamuki_key;
		public int			_key_asobix;
		public int			_key_asobiy;
		
		public short		base_degx, base_degy, base_degz;
		public short		nor_degx, nor_degy, nor_degz;
		public short		now_degx, now_degy, now_degz;
		public short		mv_degx, mv_degy, mv_degz;
		public short		spd_degx, spd_degy, spd_degz;
		
		public short		_katamuki_power_right_left;
		public short		_katamuki_power_up_down;

		/// <summary>
		/// All three KATAMUKI members are created here, so they are non-null right after
		/// construction.
		/// </summary>
		public KATAMUKI_KEY() {
			_katamuki_key_pos = new KATAMUKI();
			_katamuki_key_pos_old = new KATAMUKI();
			_katamuki_key_move_spd = new KATAMUKI();
		}
	};

    private delegate void Delegate(GameLib app);

    public class ImageEffect
    {
        /// <summary>
        /// Shared by all effects; Draw enumerates it, so Run must not add to or remove from it, or
        /// the enumerator throws.
        /// </summary>
        public static List<ImageEffect> _list = new List<ImageEffect>();
        protected int mode;
        protected int cnt;
        protected int time;
        protected float value;
        protected float param;
        public bool endFlag
        {
            get;
            set;
        }

        public ImageEffect()
        {
        }

        /// <summary>
        /// num[0] is the mode, num[1] the target value and num[2] the step count, so the array
        /// needs at least three elements.
        /// </summary>
        public virtual void Init(int[] num)
        {
            this.mode = num[0];
            this.param = (float)num[1];
            this.time = num[2];
            this.cnt = 0;
            this.endFlag = false;
        }
        public virtual void Run()
        {
        }
        public static void Draw()
        {
            if (gameSystem.ImageEffect._list.Count == 0)
            {
                return;
            }
            bool flag = false;
            using (List<gameSystem.ImageEffect>.Enumerator enumerator = gameSystem.ImageEffect._list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    gameSystem.ImageEffect current = enumerator.Current;
                    current.Run();
                    // Every effect runs before removal, so one that ends during this call still
                    // gets its final Run.
                    flag |= current.endFlag;
                }
            }
            if (flag)
            {
                gameSystem.ImageEffect.Remove();
            }
        }
        public static void Remove()
        {
            // Walks backward so RemoveAt does not shift entries that are still to be checked.
            for (int i = gameSystem.ImageEffect._list.Count - 1; i >= 0; i--)
            {
                if (gameSystem.ImageEffect._list[i].endFlag)
                {
                    gameSystem.ImageEffect._list.RemoveAt(i);
                }
            }
        }
        public static void ResetImageEfeList()
        {
            // Empties the list whether or not effects have ended, without touching their camera
            // effects.
            for (int i = gameSystem.ImageEffect._list.Count - 1; i >= 0; i--)
            {
                gameSystem.ImageEffect._list.RemoveAt(i);
            }
        }
    }
    public class Twirl : gameSystem.ImageEffect
    {
        public UnityStandardAssets.ImageEffects.Twirl effect
        {
            get;
            set;
        }
        public Twirl()
        {
        }
        public override void Init(int[] num)
        {
            base.Init(num);
            this.effect.enabled = ((this.mode != 0) ? true : false);
            // effect must be assigned before Init, which reads its current angle; for example,
            // going from angle 0 to 90 over 30 steps adds 3 on each Run.
            this.value = (this.param - this.effect.angle) / ((float)this.time);
        }
        public override void Run()
        {
            // Once time steps are done, the exact target is set to absorb rounding, and a zero
            // target also disables the effect; with time 0 this happens on the first Run, so the
            // non-finite step is never applied.
            if (this.cnt >= this.time)
            {
                this.endFlag = true;
                this.effect.angle = this.param;
                if (this.param == 0f)
                {
                    this.effect.enabled = false;
                }
            }
            else
            {
                UnityStandardAssets.ImageEffects.Twirl twirl = this.effect;
                twirl.angle += this.value;
                this.cnt++;
            }
        }
    }
    public class Bloom : gameSystem.ImageEffect
    {
        public UnityStandardAssets.ImageEffects.Bloom effect
        {
            get;
            set;
        }
        public Bloom()
        {
        }
        public override void Init(int[] num)
        {
            base.Init(num);
            // The integer target is in hundredths: 150 becomes an intensity of 1.5.
            this.param /= 100f;
            this.effect.enabled = ((this.mode != 0) ? true : false);
            this.value = (this.param - this.effect.bloomIntensity) / ((float)this.time);
        }
        public override void Run()
        {
            if (this.cnt >= this.time)
            {
                this.endFlag = true;
                this.effect.bloomIntensity = this.param;
                if (this.param == 0f)
                {
                    this.effect.enabled = false;
                }
            }
            else
            {
                UnityStandardAssets.ImageEffects.Bloom bloom = this.effect;
                bloom.bloomIntensity += this.value;
                this.cnt++;
            }
        }
    }
    public class SepiaTone : gameSystem.ImageEffect
    {
        public UnityStandardAssets.ImageEffects.SepiaTone effect
        {
            get;
            set;
        }
        public SepiaTone()
        {
        }
        /// <summary>
        /// Does not call the base Init and only switches the effect; endFlag is set at once, so the
        /// next Draw runs the empty base Run and removes it.
        /// </summary>
        public override void Init(int[] num)
        {
            this.mode = num[0];
            this.effect.enabled = ((this.mode != 0) ? true : false);
            this.endFlag = true;
        }
    }
    public class Vignette : gameSystem.ImageEffect
    {
        public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration effect
        {
            get;
            set;
        }
        public Vignette()
        {
        }
        public override void Init(int[] num)
        {
            base.Init(num);
            // Same hundredths scaling as Bloom: 40 becomes an intensity of 0.4.
            this.param /= 100f;
            this.effect.enabled = ((this.mode != 0) ? true : false);
            this.value = (this.param - this.effect.intensity) / ((float)this.time);
        }
        public override void Run()
        {
            if (this.cnt >= this.time)
            {
                this.endFlag = true;
                this.effect.intensity = this.param;
                if (this.param == 0f)
                {
                    this.effect.enabled = false;
                }
            }
            else
            {
                UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration vignette = this.effect;
                vignette.intensity += this.value;
                this.cnt++;
            }
        }
    }
    public class Vortex : gameSystem.ImageEffect
    {
        public UnityStandardAssets.ImageEffects.Vortex effect
        {
            get;
            set;
        }
        public Vortex()
        {
        }
        public override void Init(int[] num)
        {
            base.Init(num);
            this.effect.enabled = ((this.mode != 0) ? true : false);
            // Step per Run toward the target angle, computed from the effect's current angle, as
            // Twirl does.
            this.value = (this.param - this.effect.angle) / ((float)this.time);
        }
        public override void Run()
        {
            if (this.cnt >= this.time)
            {
                this.endFlag = true;
                this.effect.angle = this.param;
                if (this.param == 0f)
                {
                    this.effect.enabled = false;
                }
            }
            else
            {
                UnityStandardAssets.ImageEffects.Vortex vortex = this.effect;
                vortex.angle += this.value;
                this.cnt++;
            }
        }
    }
    public class MenuChartData
    {
        public int Image;
        public string[] str;
        /// <summary>
        /// params lets callers list the strings directly; the array is stored as passed.
        /// </summary>
        public MenuChartData(int img, params string[] str)
        {
            this.Image = img;
            this.str = str;
        }
    }
}
