/*
 * Carries the data a projectile needs: the point it flies to, the unit that fired it, an optional
 * skill, and either a target cell or a list of target units. Each target unit is wrapped in a
 * TargetUnit with a primary flag, and GetTarget reads that flag back to find the main unit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa {
    public class ProjectileParams
    {
       
        //Primary values
        public Vector3 targetPos;
        public Skill skill;
        public List<TargetUnit> targets;
        public Unit originUnit;
        public Cell targetCell;


        //Ctor with targeting position and TargetUnit
        public ProjectileParams (Vector3 targetPos, Unit targetUnit, Unit originUnit){
            // This overload takes no skill, so skill keeps its default of null.
            this.targetCell = null;
            this.targetPos = targetPos;
            this.originUnit = originUnit;
            // A single target unit is always marked primary.
            this.targets = new List<TargetUnit>(){new TargetUnit(targetUnit, true)};
        }

        public ProjectileParams (Vector3 targetPos, Skill skill, Unit targetUnit, Unit originUnit){
            this.targetCell = null;
            this.targetPos = targetPos;
            this.skill = skill;
            this.originUnit = originUnit;
            this.targets = new List<TargetUnit>(){new TargetUnit(targetUnit, true)};
        
        }

        // a constructor where targeting is on a cell
        public ProjectileParams (Vector3 targetPos, Skill skill, Cell targetCell, Unit originUnit){
            // Targets a cell instead of units.
            this.targetPos = targetPos;
            this.skill = skill;
            this.originUnit = originUnit;
            this.targetCell = targetCell;
        
        }

        public ProjectileParams (Vector3 targetPos, Skill skill, List<Unit> targetUnits, Unit originUnit){
            this.targetCell = null;
            this.targetPos = targetPos;
            this.skill = skill;
          
            // Units from a list are all marked non-primary, so GetTarget returns null for params
            // built this way.
            var us = new List<TargetUnit>();
            foreach(var unit in targetUnits){
                var x = new TargetUnit(unit, false);
                us.Add(x);

            }
            this.originUnit = originUnit;
            this.targets = us;
        }
   


        /// <summary>
        /// Returns the last target marked primary, or null when none is.
        /// </summary>
        public Unit GetTarget(){
            Unit result = null;
            foreach(var item in targets){
                if (item.isPrimary){
                    result = item.unit;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Pairs a unit with whether it is the main target of a projectile.
    /// </summary>
    public class TargetUnit {
        public Unit unit;
        public bool isPrimary;
        public TargetUnit(Unit unit, bool isPrimary){
            this.unit = unit;
            this.isPrimary = isPrimary;

        }

    }
    
}
