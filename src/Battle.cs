/*
 * Runs one fight as a turn-based loop over a shared set of panel ids. Monsters, their corpses and
 * dropped items all take ids from one counter, and the view learns of every change only through
 * the events. A player action enters through ActionOnPanel, which takes an item, searches a corpse
 * or attacks, or through UsePerk. ActionOnPanel and a weapon reload both end in GameTurn, where
 * living monsters act. Requests raised by monsters during their turns are queued and applied after
 * the loop over _monsters. The battle ends once no monster, corpse or item remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    public class Battle
    {
        /// <summary>
        /// One counter for monsters and items, so a panel id never belongs to both. It is
        /// post-incremented after each spawn, so the next id has not been handed out yet.
        /// </summary>
        private int _entityIdCounter;
        /// <summary>
        /// Holds living monsters and corpses alike. A dead monster with a corpse stays here until
        /// its corpse is searched or turned into money, and IsBattleEnded counts it.
        /// </summary>
        private readonly List<MonsterAvatar> _monsters;
        private readonly Dictionary<int, ItemType> _items;
        /// <summary>
        /// Ids of dead monsters still in _monsters. ActionOnPanel sends an id found here to a
        /// corpse search instead of an attack.
        /// </summary>
        private readonly List<int> _monsterCorpses;
        /// <summary>
        /// Filled by monster callbacks while GameTurn runs, and applied once every living monster
        /// has taken its turn.
        /// </summary>
        private readonly List<int> _monstersToRessurect;
        /// <summary>
        /// Unlike the resurrect and spawn queues, this one is not cleared at the start of GameTurn.
        /// Requests queued between turns are therefore applied at the next GameTurn.
        /// </summary>
        private readonly List<int> _monstersToMutate;
        private readonly List<MonsterType> _monstersToSpawn;

        public Battle(RaidData data)
        {
            RaidData = data;
            _monsters = new List<MonsterAvatar>();
            _monsterCorpses = new List<int>();
            _monstersToRessurect = new List<int>();
            _monstersToMutate = new List<int>();
            _monstersToSpawn = new List<MonsterType>();
            _items = new Dictionary<int, ItemType>();
            // A reload counts as a turn: monsters act whenever the current avatar reloads, until
            // Unsubscribe detaches this handler.
            RaidData.CurrentAvatar.OnReloaded += GameTurn;
        }

        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check even
        /// when nothing listens.
        /// </summary>
        public event Action OnBattleEnded = () => {};
        public event Action<int, MonsterAvatar> OnMonsterAdded = (i, monsterAvatar) => {};
        public event Action<int> OnMonsterRemoved = i => {};
        public event Action<int> OnCorpseRemoved = i => {};
        public event Action<int, int, bool, bool> OnMonsterAttacked= (i, damage, critically, missed) => {};
        public event Action<int> OnMonsterTurnedIntoCorpse = i => { };
        public event Action<int, ItemType> OnItemAdded = (i, type) => {};
        public event Action<int, ItemType> OnItemTurnToMoney = (i, type) => { };
        public event Action<int, ItemType> OnMonsterTurnToMoney = (i, type) => { };
        public event Action<int, ItemType> OnItemGainedAndRemoved = (i, type) => { };
        public event Action<int, int> OnPlayerCritAttacked = (i, damage) => { };
        public event Action<int> OnPlayerMissed = (playerId) => { };
        public event Action<WeaponType> OnPlayerAttacked = (type) => { };
        public event Action PlayerDied = () => { };
        public event Action<int> OnMonsterHealed = id => { };
        public event Action<int> OnMonsterStoleLife = id => { };
        public event Action<int> OnMonsterRessurected = id => { };
        public event Action<int, AbilityType> OnMonsterUseAbility = (monsterId, ability) => { };
        public event Action<MonsterAvatar> OnMonsterMutatedToSecondShell = (avatar) => { };
        public event Action OnPlayerEmptyAttacked = () => { };

        public event Action SkillCooldownUpdated = () => { };
        public event Action OnFreezePlayerWeapon = () => { };
        public event Action<int> OnAllAbilitiesRemoved = (a) => { };
        public event Action<int, bool> OnMonsterFreezed = (a, b) => { };
        public event Action OnSkillRepeated = () => { };

        public RaidData RaidData { get; private set; }

        public void Unsubscribe()
        {
            // Without this call the avatar keeps a reference to this Battle, and every reload
            // keeps running its GameTurn.
            RaidData.CurrentAvatar.OnReloaded -= GameTurn;
        }

        public void Start(List<MonsterType> startMonsters)
        {
            foreach (var type in startMonsters)
            {
                SpawnMonster(type);
            }

            // White bars and the cooldown are refreshed once, after all starting monsters exist,
            // so the first preview counts each of them.
            UpdateWhiteBars();
            SkillCooldownUpdated();
        }

        public void SpawnRandomItem()
        {
            var type = DropManager<ItemType>.GenerateDrop(RaidData.CurrentLocation.ItemsOnMonsters);
            // The item is stored and announced under the same id, because the counter is
            // incremented only after the event call has read it.
            _items.Add(_entityIdCounter, type);
            OnItemAdded(_entityIdCounter++, type);
        }

        private void SpawnMonster(MonsterType monster)
        {
            var monsterAvatar = new MonsterAvatar(_entityIdCounter, monster, RaidData);
            // At the moment of this call the list does not yet contain the new monster.
            monsterAvatar.Init(RaidData.CurrentAvatar, _monsters);
            _monsters.Add(monsterAvatar);
            // Every monster subscribed here must go through UnsubscribeFromMonster when it leaves
            // _monsters. RemoveCorpse, RemoveMonster and the Trooper perk all do this.
            SubscribeFromMonster(monsterAvatar);
            OnMonsterAdded(_entityIdCounter++, monsterAvatar);
        }

        public void UsePerk()
        {
            if (CanUsePerk())
            {
                SingletonSettings<Quests>.Instance.RegisterEvent(QuestType.UseSpecialPerk, 1);
                ApplyPerk();
                SoundManager.Instance.ActivePerk();
            }
            else
            {
                // A perk that cannot be used only plays the empty-attack sound. No turn passes.
                SoundManager.Instance.EmptyAttack();
            }
        }

        private void ApplyPerk()
        {
            // Float Range includes both ends. A roll at or below SkillRepeatChance skips
            // RestoreCooldown, so the skill stays ready. With a chance of 0.2 this happens about
            // one time in five.
            if (UnityEngine.Random.Range(0f, 1f) <= RaidData.CurrentMerc.SkillRepeatChance)
            {
                OnSkillRepeated();
            }
            else
            {
                RaidData.RestoreCooldown();
            }
            
            SkillCooldownUpdated();
            var value = RaidData.CurrentMerc.SkillValue;

            switch (RaidData.CurrentMerc.Type)
            {
                case MercenaryType.Medic:
                    RaidData.CurrentAvatar.IncreaseHealth(value);
                    RaidData.CurrentAvatar.RestoreToxicLevel();
                    SoundManager.Instance.UseMedkit();
                    break;
                case MercenaryType.Scout:
                    // Integer Range excludes its upper bound, so the item count runs from 1 to
                    // value. For example, value 3 yields 1, 2 or 3 items.
                    var randomCount = UnityEngine.Random.Range(1, value + 1);
                    for (int i = 1; i <= randomCount; i++)
                    {
                        SpawnRandomItem();
                    }
                    break;
                case MercenaryType.DeltaScout:
                {
                    var monsters = GetAliveMonsters();
                    List<MonsterAvatar> monstersToShuffle = new List<MonsterAvatar>();

                    // Takes the first min(value, alive) living monsters in list order and inserts
                    // each at a random position. For example, value 2 with four alive strips
                    // monsters 0 and 1, in random order, and leaves the other two alone.
                    for (var i = 0; i < Mathf.Min(value, monsters.Count); i++)
                    {
                        if (monstersToShuffle.Count == 0)
                        {
                            monstersToShuffle.Add(monsters[i]);
                        }
                        else
                        {
                            monstersToShuffle.Insert(UnityEngine.Random.Range(0, monstersToShuffle.Count + 1), monsters[i]);
                        }
                    }

                    foreach (var monster in monstersToShuffle)
                    {
                        monster.RemoveAllAbilities();
                    }

                    break;
                }
                case MercenaryType.Commandos:
                    foreach (var monster in _monsters)
                    {
                        if (monster.IsAlive)
                        {
                            monster.Freeze(value);
                        }
                    }
                    break;
                case MercenaryType.HellStriker:
                {
                    // GetAliveMonsters returns a copy, so a monster that a kill removes from
                    // _monsters does not disturb this loop.
                    var monsters = GetAliveMonsters();


                    foreach (var monster in monsters)
                    {
                        if (!monster.IsAlive)
                        {
                            continue;
                        }

                        // Fixed-damage overload: there is no miss roll, the hit is shown as
                        // critical, and each kill still goes through CheckMonsterDeathAfterAttack.
                        AttackMonster(monster.Id, value, true);                        
                    }
                }
                    break;
                case MercenaryType.Deltasquad:
                {
                    foreach (var monster in _monsters)
                    {
                        if (!monster.IsAlive)
                        {
                            continue;
                        }

                        // Each living monster is reinitialised in place as a random slime type
                        // rather than replaced in _monsters.
                        var newType = SingletonSettings<Monsters>.Instance.GetRandomSlime();
                        monster.InitMonster(newType);
                        OnMonsterMutatedToSecondShell(monster);
                    }
                }
                    break;
                case MercenaryType.Sniper:
                {
                    var monsters = GetAliveMonsters();
                    // CanUsePerk lets this run only when at least one monster is not a corpse. The
                    // target is one random entry of the alive list.
                    var monster = monsters.GetRandomElement();                    
                    AttackMonster(monster.Id, value, true);
                }
                    break;
                case MercenaryType.Trooper:
                {
                    var newValues = new Dictionary<int, ItemType>();
                    var newType = ItemType.CreditsLargePack;
                    // New values are collected first and written back after the loop, so _items is
                    // not modified while it is being enumerated.
                    foreach (var pair in _items)
                    {
                        newValues.Add(pair.Key, newType);
                        OnItemTurnToMoney(pair.Key, newType);
                    }

                    foreach (var pair in newValues)
                    {
                        _items[pair.Key] = pair.Value;
                    }

                    // Each corpse leaves _monsters and its id becomes a credits item, so the same
                    // panel now takes the item branch of ActionOnPanel. Removing from _monsters
                    // inside this loop works because the loop walks _monsterCorpses, which is
                    // cleared afterwards.
                    foreach (var corpse in _monsterCorpses)
                    {
                        var monsterAvatar = _monsters.First(m => m.Id == corpse);
                        UnsubscribeFromMonster(monsterAvatar);
                        _items.Add(corpse, newType);
                        OnMonsterTurnToMoney(corpse, newType);
                        _monsters.Remove(monsterAvatar);
                    }
                    _monsterCorpses.Clear();                    
                }
                    break;
            }
            // Perk damage, freezes and removals change what each side can deal, so the previews
            // are recomputed.
            UpdateWhiteBars();
        }

        public bool CanUsePerk()
        {
            // Any cooldown above zero blocks every mercenary type.
            if (RaidData.CurrentSkillCooldown > 0)
            {
                return false;
            }

            switch (RaidData.CurrentMerc.Type)
            {
                case MercenaryType.Scout:
                case MercenaryType.Medic:
                    return true;
                case MercenaryType.Trooper:
                    // Trooper converts items and corpses, so it needs at least one of them.
                    return _monsterCorpses.Count > 0 || _items.Count > 0;
                case MercenaryType.HellStriker:
                case MercenaryType.Commandos:
                case MercenaryType.Deltasquad:
                case MercenaryType.DeltaScout:
                case MercenaryType.Sniper:
                    // Needs at least one monster that is not a corpse. For example, three monsters
                    // that are all corpses fail the check.
                    return _monsters.Count > 0 && _monsterCorpses.Count != _monsters.Count;
                default:
                    return true;
            }
        }

        public void ActionOnPanel(int id, PointerEventData.InputButton button)
        {
            // Middle clicks are ignored entirely, and no turn passes.
            if (button == PointerEventData.InputButton.Middle)
            {
                return;
            }
            if (!RaidData.CurrentAvatar.IsAlive)
            {
                return;
            }

            // Items are checked before corpses, and corpses before monsters, so a corpse id is
            // searched rather than attacked.
            if (_items.ContainsKey(id))
            {
                TakeItem(id);
            }
            else if (_monsterCorpses.Contains(id))
            {
                var monsterAvatar = _monsters.First(m => m.Id == id);
                // Range(1, 101) yields 1 to 100, so ItemDropChance works as a percent. With 30,
                // rolls 1 to 30 drop an item.
                var val = UnityEngine.Random.Range(1, 101);
                SingletonSettings<Quests>.Instance.RegisterEvent(QuestType.SearchCorpse, 1);
                SteamAchievements.Instance.RegisterCorpseSearch();
                // The corpse is removed before the possible drop, and the end check comes after
                // it, so a dropped item keeps the battle going.
                RemoveCorpse(monsterAvatar);

                if (val <= monsterAvatar.ItemDropChance)
                {
                    SpawnRandomItem();
                }

                if (IsBattleEnded())
                {
                    OnBattleEnded();
                }
            }
            else
            {
                Attack(id, button);
            }

            // Every accepted action costs a turn, including an empty attack and taking an item.
            GameTurn();
        }

        private void GameTurn()
        {
            // These queues start empty and fill through the monster callbacks while Turn runs.
            _monstersToRessurect.Clear();
            _monstersToSpawn.Clear();
            foreach (var monster in _monsters)
            {
                if (monster.IsAlive)
                {
                    monster.Turn();
                }
            }

            // Resurrection first drops the id from the mutation queue, so a monster both
            // resurrected and mutated is only resurrected. It also takes its kill back.
            foreach (var monsterId in _monstersToRessurect)
            {
                var monster = _monsters.FirstOrDefault(m => m.Id == monsterId);

                if (monster != null)
                {
                    _monstersToMutate.Remove(monster.Id);
                    monster.Ressurect();
                    _monsterCorpses.Remove(monster.Id);
                    RaidData.DecreaseMonsterKills();
                    OnMonsterRessurected(monster.Id);
                }
            }

            // Each queued monster is reinitialised as the double shell of its current type and
            // leaves the corpse list, so its death no longer counts as a kill.
            foreach (var monsterId in _monstersToMutate)
            {
                var monster = _monsters.FirstOrDefault(m => m.Id == monsterId);

                if (monster != null)
                {
                    monster.InitMonster(SingletonSettings<Monsters>.Instance.GetDoubleShell(monster.MonsterType));
                    _monsterCorpses.Remove(monster.Id);
                    RaidData.DecreaseMonsterKills();
                    OnMonsterMutatedToSecondShell(monster);
                }
            }

            _monstersToMutate.Clear();

            // Minions spawn only now, because SpawnMonster adds to _monsters, and changing a List
            // during its foreach throws.
            foreach (var minion in _monstersToSpawn)
            {
                RaidData.IncreaseMonsterCount(1);
                SpawnMonster(minion);
            }

            // After all turns, previews are refreshed and the perk cooldown ticks. The player's
            // death is then reported if monster attacks killed them.
            UpdateWhiteBars();
            RaidData.DecreaseCoolDown();
            SkillCooldownUpdated();

            if (!RaidData.CurrentAvatar.IsAlive)
            {
                PlayerDied();
            }

            BattleViewer.Instance.CheckTutorial();
        }

        /// <summary>
        /// The player's bar sums the Damage of every living monster without poisonous attacks. Each
        /// living monster's bar comes from GetWhiteBarDamage, using the player's damage and ammo
        /// type. For example, monsters dealing 5 and 7 against 10 health show 10, since the setter
        /// caps the value at CurrentHealth.
        /// </summary>
        public void UpdateWhiteBars()
        {
            var playerDamage = RaidData.CurrentAvatar.Damage;
            var playerWhiteBarDamage = 0;

            foreach (var monsterAvatar in _monsters)
            {
                if (!monsterAvatar.IsAlive)
                {
                    continue;
                }

                if (!monsterAvatar.HasPoisonousAttacks)
                {
                    playerWhiteBarDamage += monsterAvatar.Damage;
                }
                monsterAvatar.CurrentWhiteBarDamage = monsterAvatar.GetWhiteBarDamage(playerDamage, RaidData.CurrentAvatar.CurrentWeapon.AmmoType);
            }
            RaidData.CurrentAvatar.CurrentWhiteBarDamage = playerWhiteBarDamage;
        }

        public void TakeItem(int id)
        {
            // The id must be in _items, or the indexer throws KeyNotFoundException. ActionOnPanel
            // checks ContainsKey first.
            var type = _items[id];
            IngameItem ingameItem = SingletonSettings<Items>.Instance[type];
            // The item is removed before the avatar takes it, so IsBattleEnded below already sees
            // it gone.
            _items.Remove(id);

            RaidData.CurrentAvatar.TakeItem(ingameItem);
            OnItemGainedAndRemoved(id, type);

            if (IsBattleEnded())
            {
                OnBattleEnded();
            }
        }

        private void Attack(int id, PointerEventData.InputButton button)
        {
            var weapon = RaidData.CurrentAvatar.CurrentWeapon;

            // An empty or frozen weapon spends no ammo and rolls nothing, but ActionOnPanel still
            // runs GameTurn afterwards.
            if (!weapon.HasAmmo || weapon.IsFreezed)
            {
                OnPlayerEmptyAttacked();
                return;
            }
            // One crit roll per shot, shared by every target the shot hits.
            var isCrit = RaidData.CurrentAvatar.IsCrit();
            RaidData.CurrentAvatar.SpendAmmo();

            switch (RaidData.CurrentAvatar.CurrentWeapon.Cover)
            {
                case CoverType.Single:
                    AttackMonster(id, isCrit);
                    break;
                case CoverType.Area:
                    var monstersKill = GetAliveMonsters();

                    foreach (var monsterAvatar in monstersKill)
                    {
                        AttackMonster(monsterAvatar.Id, isCrit);
                    }
                    break;
                case CoverType.ThreeTargets:
                case CoverType.TwoTargets:
                    var monsters = GetAliveMonsters();
                    // Random alive monsters are dropped until maxCount remain. For example, five
                    // alive with ThreeTargets loses two at random, while two alive keeps both.
                    var maxCount = RaidData.CurrentAvatar.CurrentWeapon.Cover == CoverType.ThreeTargets ? 3 : 2;

                    while (monsters.Count > maxCount)
                    {
                        monsters.RemoveAt(UnityEngine.Random.Range(0, monsters.Count));
                    }

                    var killedCount = 0;

                    foreach (var monsterAvatar in monsters)
                    {
                        if (AttackMonster(monsterAvatar.Id, isCrit))
                        {
                            killedCount++;
                        }
                    }

                    // Only kills count, so the achievement needs all three targets to die in one
                    // shotgun shot.
                    if (killedCount == 3 && RaidData.CurrentAvatar.CurrentWeapon.Type.IsShotgun())
                    {
                        SteamAchievements.Instance.RegisterShotgunKill();
                    }
                    break;
            }
        } 

        private bool AttackMonster(int id, bool isCrit)
        {
            var monster = _monsters.First(m => m.Id == id);

            var isJinking = false;
            // A miss clears the crit and passes true as the missed flag to both GetActualDamage
            // and OnMonsterAttacked. Whatever damage GetActualDamage returns is still applied.
            if (RaidData.CurrentAvatar.IsMissed(monster.IsJinking()))
            {
                OnPlayerMissed(id);
                isCrit = false;
                isJinking = true;
            }

            var dmg = monster.GetActualDamage(RaidData.CurrentAvatar, isCrit, isJinking);
            OnMonsterAttacked(monster.Id, (int)dmg.Value, dmg.IsCrit, isJinking);

            monster.Attacked((int) dmg.Value);

            if (dmg.IsCrit)
            {
                OnPlayerCritAttacked(id, RaidData.CurrentAvatar.CritDamage);
            }
            OnPlayerAttacked(RaidData.CurrentAvatar.CurrentWeapon.Type);

            // True when this hit killed the monster, with or without a corpse. The multi-target
            // case counts these.
            return CheckMonsterDeathAfterAttack(monster);
        }

        /// <summary>
        /// Fixed-damage hit used by perks. There is no miss roll and no OnPlayerAttacked event, and
        /// the crit event reports the given damage rather than CritDamage.
        /// </summary>
        private void AttackMonster(int id, int damage, bool isCrit)
        {
            var monster = _monsters.First(m => m.Id == id);
            OnMonsterAttacked(monster.Id, damage, isCrit, false);
            monster.Attacked(damage);

            if (isCrit)
            {
                OnPlayerCritAttacked(id, damage);
            }

            CheckMonsterDeathAfterAttack(monster);
        }

        private bool CheckMonsterDeathAfterAttack(MonsterAvatar monster)
        {
            // Kill bookkeeping runs here once per death. The resurrect and mutate paths of
            // GameTurn undo the kill count with DecreaseMonsterKills.
            if (!monster.IsAlive)
            {
                SingletonSettings<Quests>.Instance.RegisterMonsterKill(monster.MonsterType);
                SteamAchievements.Instance.RegisterMonsterKill(Monster.GetFamily(monster.MonsterType), 
                    RaidData.CurrentAvatar.CurrentWeapon.Type.IsChaingun());
                RaidData.IncreaseMonsterKills();
                if (RaidData.CurrentAvatar.IsHealthOnePercent())
                {
                    SteamAchievements.Instance.RegisterOnePercentKill();
                }
                // A monster with a corpse stays in _monsters, so it does not yet end the battle.
                // One without a corpse is removed at once.
                if (monster.HasCorpse)
                {
                    OnMonsterTurnedIntoCorpse(monster.Id);
                    _monsterCorpses.Add(monster.Id);
                    return true;
                }
                RemoveMonster(monster);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forwards only the id; the stolen amount is dropped.
        /// </summary>
        private void MonsterStoleLife(int monsterId, int stoledLifeValue)
        {
            OnMonsterStoleLife(monsterId);
        }

        private void MonsterUsedAbility(int monsterId, AbilityType ability)
        {
            OnMonsterUseAbility(monsterId, ability);
        }

        /// <summary>
        /// Forwards only the id; the heal amount is dropped.
        /// </summary>
        private void MonsterHealed(int monsterId, int healValue)
        {
            OnMonsterHealed(monsterId);
        }

        private void MonsterRessurectAllie(int monsterId)
        {
            // Several monsters may ask to resurrect the same ally in one turn, but the id is
            // queued only once.
            if (!_monstersToRessurect.Contains(monsterId))
            {
                _monstersToRessurect.Add(monsterId);
            }
        }

        private void MonsterNeedSpawnMinion(MonsterType minion)
        {
            _monstersToSpawn.Add(minion);
        }

        private void OnMutationRequested(int monsterId)
        {
            _monstersToMutate.Add(monsterId);
        }

        private void MonsterFreezeWeapon()
        {
            OnFreezePlayerWeapon();
        }

        private void MonsterLoseAbilities(int monsterId)
        {
            OnAllAbilitiesRemoved(monsterId);
        }

        private void MonsterFreezed(int id, bool isFreezed)
        {
            OnMonsterFreezed(id, isFreezed);
        }
        
        /// <summary>
        /// Does not check for the end of the battle. ActionOnPanel does that after the possible
        /// item drop.
        /// </summary>
        private void RemoveCorpse(MonsterAvatar monster)
        {
            UnsubscribeFromMonster(monster);
            _monsterCorpses.Remove(monster.Id);
            _monsters.Remove(monster);
            OnCorpseRemoved(monster.Id);
        }

        private void RemoveMonster(MonsterAvatar monster)
        {
            // Unsubscribes first, so the removed avatar can no longer reach this Battle's
            // handlers.
            UnsubscribeFromMonster(monster);
            _monsters.Remove(monster);
            OnMonsterRemoved(monster.Id);
            if (IsBattleEnded())
            {
                OnBattleEnded();
            }
        }

        private bool IsBattleEnded()
        {
            // Corpses count as monsters here, so every corpse must be searched or converted before
            // the battle ends.
            return _monsters.Count == 0 && _items.Count == 0;
        }

        private List<MonsterAvatar> GetAliveMonsters()
        {
            // Returns a new list, so callers may shrink it, or kill monsters while iterating it.
            return _monsters.Where(m => m.IsAlive).ToList();
        }

        private void SubscribeFromMonster(MonsterAvatar monster)
        {
            monster.OnLifeStolen += MonsterStoleLife;
            monster.OnNeedRessurect += MonsterRessurectAllie;
            monster.HealthIncreased += MonsterHealed;
            monster.OnAbilityUsed += MonsterUsedAbility;
            monster.OnNeedSpawnMinion += MonsterNeedSpawnMinion;
            monster.MutationRequested += OnMutationRequested;
            monster.OnFreezePlayerWeapon += MonsterFreezeWeapon;
            monster.OnAllAbilitiesRemoved += MonsterLoseAbilities;
            monster.OnFreezed += MonsterFreezed;
        }

        private void UnsubscribeFromMonster(MonsterAvatar monster)
        {
            // Must mirror SubscribeFromMonster handler for handler. A missing line would leave
            // that callback attached to a monster that has left the fight.
            monster.OnLifeStolen -= MonsterStoleLife;
            monster.OnNeedRessurect -= MonsterRessurectAllie;
            monster.HealthIncreased -= MonsterHealed;
            monster.OnAbilityUsed -= MonsterUsedAbility;
            monster.OnNeedSpawnMinion -= MonsterNeedSpawnMinion;
            monster.MutationRequested -= OnMutationRequested;
            monster.OnFreezePlayerWeapon -= MonsterFreezeWeapon;
            monster.OnAllAbilitiesRemoved -= MonsterLoseAbilities;
            monster.OnFreezed -= MonsterFreezed;
        }
    }
}
