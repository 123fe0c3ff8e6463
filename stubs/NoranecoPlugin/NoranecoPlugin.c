/* Stand-in for the native battle simulator libNoranecoPlugin: every function NoranecoPlugin.cs imports, with its layouts.
 *
 * A plain battle: SU_Init reads the deck characters of the battle-start JSON into the caller's MapObject array
 * (asset ids from the loaded master's objects),
 * each SU_Update advances one frame, and after NORANECO_BATTLE_FRAMES frames (default 300) the battle is won
 * (SU_QuitBattle loses it). NOR_GetResult writes the outcome as JSON ({"config":{"state":..}}).
 * The stand-in holds no game rules: no enemies, hits, skills or field effects; callbacks are stored, never called.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { float x, y, z; } Vector3;

/* NoranecoPlugin.MapObject */
typedef struct {
	int32_t id, team;
	uint16_t animation, viewAttribute;
	int32_t hp, maxHp, hpDiffNum, assetId, level;
	Vector3 positionCenter, targetCenter, direction;
	int32_t targetId, typeSpecific, weaponId, motionId, weaponElement, skillElement;
	uint32_t animationTrigger;
	int32_t killerRole;
	uint16_t poisePercent, spPercent;
	uint64_t effectTrigger;
	int32_t poise, animationTimer;
	uint32_t hpDiff1, hpDiff2;
	int32_t reserved, role;
	int16_t specialAttackTimer[6];
	int32_t effectId;
} MapObject;

/* NoranecoPlugin.Status */
typedef struct {
	int32_t frame, numObjects, state, playerCharacterMapObjectId, point, killCount, finishExtendFrame,
		destroyedSpawnPointCount, commonTreasureCount, weaponTreasureCount, comboDurationPercent, comboCount,
		killChainBonus, sc, frameForUITime;
} Status;

/* NoranecoPlugin.Deck */
typedef struct { int32_t id0, id1, id2, id3; uint32_t size; } Deck;

enum { NotInitialized = 0, InBattle = 1, FinishedPlayerWin = 2, FinishedPlayerLose = 3 };
enum { TeamOffense = 1, RolePlayerCharacter = 3 };
enum { SearchPlayingPlayerCharacter = 3, SearchPlayer1 = 4, SearchPlayer4 = 7 };
#define MAX_DECK 4

typedef void (*StringCallback)(const char *);
typedef void (*KeyValueCallback)(int, const char *);
typedef struct { uint32_t gameEvent; int32_t value1, value2; } GameEventObject;
typedef void (*GameEventCallback)(GameEventObject);
typedef void (*IntStringCallback)(int, const char *);

static StringCallback errorCb, warningCb, playSoundCb, stopSoundCb;
static KeyValueCallback keyValueCb;
static GameEventCallback eventCb;
static IntStringCallback debugCb;

static char *master;
static int passiveSkillLevelMax, weaponSkillLevelMax;
static int playerId, stageLevel, storyEpisodeId, seeds[4];
static MapObject *objects;
static int capacity, battleFrames, npcAttackStartupTime;
static int weaponIds[MAX_DECK];
static Status status;
static Deck deck;
static uint32_t debugOption;
static float visibleRadius;

/* Depth-aware lookup of key in the JSON object starting at obj ('{'): returns the value's start or NULL. */
static const char *json_get(const char *obj, const char *key)
{
	size_t klen = strlen(key);
	int depth = 0;
	const char *p;
	if (obj == NULL || *obj != '{')
		return NULL;
	for (p = obj; *p; p++) {
		if (*p == '"') {
			const char *s = ++p;
			while (*p && *p != '"') {
				if (*p == '\\' && p[1])
					p++;
				p++;
			}
			if (!*p)
				return NULL;
			if (depth == 1 && (size_t)(p - s) == klen && strncmp(s, key, klen) == 0) {
				const char *v = p + 1;
				while (*v == ' ' || *v == '\t' || *v == '\n' || *v == '\r')
					v++;
				if (*v == ':') {
					v++;
					while (*v == ' ' || *v == '\t' || *v == '\n' || *v == '\r')
						v++;
					return v;
				}
			}
		} else if (*p == '{' || *p == '[') {
			depth++;
		} else if (*p == '}' || *p == ']') {
			if (--depth == 0)
				return NULL;
		}
	}
	return NULL;
}

static int json_int(const char *obj, const char *key, int fallback)
{
	const char *v = json_get(obj, key);
	return (v && (*v == '-' || (*v >= '0' && *v <= '9'))) ? atoi(v) : fallback;
}

static const char *skip_ws(const char *p)
{
	while (*p == ' ' || *p == '\t' || *p == '\n' || *p == '\r')
		p++;
	return p;
}

/* Just past the JSON value that starts at p. */
static const char *json_skip(const char *p)
{
	int depth = 0;
	for (; *p; p++) {
		if (depth == 0 && (*p == ',' || *p == '}' || *p == ']'))
			return p;
		if (*p == '"') {
			for (p++; *p && *p != '"'; p++)
				if (*p == '\\' && p[1])
					p++;
			if (!*p)
				return p;
			if (depth == 0)
				return p + 1;
		} else if (*p == '{' || *p == '[') {
			depth++;
		} else if (*p == '}' || *p == ']') {
			if (--depth == 0)
				return p + 1;
		}
	}
	return p;
}

/* The array's element after p (p = '[' for the first), or NULL at its end. */
static const char *json_next(const char *p)
{
	p = skip_ws(*p == '[' ? p + 1 : json_skip(p));
	if (*p == ',')
		p = skip_ws(p + 1);
	return (*p && *p != ']') ? p : NULL;
}

/* masterAssetId of the master object with this id (any object in the master holding both keys), else 0. */
static int master_asset_id(int objectId)
{
	const char *p;
	for (p = master ? strchr(master, '{') : NULL; p; p = strchr(p + 1, '{'))
		if (json_int(p, "id", -1) == objectId && json_get(p, "masterAssetId"))
			return json_int(p, "masterAssetId", 0);
	return 0;
}

int SU_GetVersion(void) { return 40; }
int SU_GetMinimumVersion(void) { return 40; }
int SU_GetFrameRate(void) { return 30; }

void SU_GetHash(char *buffer, int bufferSize)
{
	if (bufferSize > 0)
		snprintf(buffer, (size_t)bufferSize, "stand-in");
}

void SU_SetCallbacks(StringCallback error, StringCallback warning, StringCallback playSound, StringCallback stopSound,
	KeyValueCallback keyValue, GameEventCallback gameEvent)
{
	errorCb = error;
	warningCb = warning;
	playSoundCb = playSound;
	stopSoundCb = stopSound;
	keyValueCb = keyValue;
	eventCb = gameEvent;
}

void SU_SetDebugCallbacks(IntStringCallback callback) { debugCb = callback; }

int SU_LoadMaster(const char *json)
{
	free(master);
	master = json ? strdup(json) : NULL;
	return master ? 0 : -1;
}

void SU_SetPassiveSkillMaxLevel(int passive, int weapon)
{
	passiveSkillLevelMax = passive;
	weaponSkillLevelMax = weapon;
}

void SU_Destroy(void)
{
	memset(&status, 0, sizeof status);
	memset(&deck, 0, sizeof deck);
	objects = NULL;
	capacity = 0;
}

void NOR_Destroy(void) { SU_Destroy(); }

int SU_Init(int playerId_, int stageLevel_, int storyEpisodeId_, const char *serverJson, const char *stageJson,
	const char *groundsJson, int seed1, int seed2, int seed3, int seed4, int bufferSize, void *buffer)
{
	const char *player, *chars, *c;
	const char *env = getenv("NORANECO_BATTLE_FRAMES");
	int n = 0;

	(void)stageJson;
	(void)groundsJson;
	SU_Destroy();
	if (serverJson == NULL || buffer == NULL || bufferSize <= 0)
		return -1;
	player = json_get(serverJson, "player");
	chars = json_get(player, "characters");
	if (chars == NULL || *chars != '[')
		return -1;

	playerId = playerId_;
	stageLevel = stageLevel_;
	storyEpisodeId = storyEpisodeId_;
	seeds[0] = seed1; seeds[1] = seed2; seeds[2] = seed3; seeds[3] = seed4;
	battleFrames = env && atoi(env) > 0 ? atoi(env) : 300;
	objects = (MapObject *)buffer;
	capacity = bufferSize;
	memset(objects, 0, sizeof(MapObject) * (size_t)capacity);

	/* One map object per deck character, standing in a row; slot index = map object id. */
	for (c = json_next(chars); c && n < MAX_DECK && n < capacity; c = json_next(c), n++) {
		MapObject *o = &objects[n];
		const char *weapon = json_get(c, "weapon");
		o->id = n;
		o->team = TeamOffense;
		o->role = RolePlayerCharacter;
		o->typeSpecific = 1;
		o->assetId = master_asset_id(json_int(c, "masterObjectId", 0));
		o->level = json_int(c, "level", 1);
		o->maxHp = json_int(c, "hpMax", json_int(c, "hp", 1));
		o->hp = json_int(c, "hp", o->maxHp);
		o->spPercent = (uint16_t)json_int(c, "spPercent", 0);
		o->weaponId = weapon ? json_int(weapon, "masterWeaponId", 0) : 0;
		o->positionCenter.x = o->targetCenter.x = 2.0f + (float)n;
		o->positionCenter.y = o->targetCenter.y = 2.0f;
		o->direction.x = 1.0f;
		weaponIds[n] = o->weaponId;
		(&deck.id0)[n] = n;
	}
	if (n == 0)
		return -1;
	deck.size = (uint32_t)n;
	status.numObjects = n;
	status.playerCharacterMapObjectId = 0;
	status.state = InBattle;
	return 0;
}

void SU_Update(void)
{
	if (status.state != InBattle)
		return;
	status.frame++;
	status.frameForUITime = status.frame;
	if (status.frame >= battleFrames)
		status.state = FinishedPlayerWin;
}

void SU_GetStatus(Status *s) { *s = status; }
void SU_GetDeck(Deck *d) { *d = deck; }
int SU_IsFence(int col, int row) { (void)col; (void)row; return 0; }

void SU_QuitBattle(void)
{
	if (status.state == InBattle)
		status.state = FinishedPlayerLose;
}

void NOR_GetResult(char *buffer, int bufferSize)
{
	if (bufferSize <= 0)
		return;
	snprintf(buffer, (size_t)bufferSize,
		"{\"config\":{\"state\":%d,\"frame\":%d,\"playerId\":%d,\"stageLevel\":%d,\"storyEpisodeId\":%d,"
		"\"killCount\":%d,\"point\":%d,\"seeds\":[%d,%d,%d,%d]}}",
		status.state, status.frame, playerId, stageLevel, storyEpisodeId, status.killCount, status.point,
		seeds[0], seeds[1], seeds[2], seeds[3]);
}

int SU_IsPaused(void) { return 0; }

/* The player's actions: accepted (0 / true) while the battle runs; the stand-in has no combat. */
int SU_UseSkill(uint64_t id) { (void)id; return status.state == InBattle ? 0 : -1; }
int SU_NormalAttack(uint64_t id) { (void)id; return status.state == InBattle ? 0 : -1; }
int SU_NormalAttackIMM(uint64_t id) { (void)id; return status.state == InBattle ? 0 : -1; }
int SU_SpecialAttack(uint64_t id, int index) { (void)id; (void)index; return status.state == InBattle ? 0 : -1; }
int SU_Jump(uint64_t id) { (void)id; return status.state == InBattle ? 0 : -1; }

int SU_SwitchCharacter(uint64_t id, int n)
{
	(void)id;
	if (status.state != InBattle || deck.size == 0)
		return -1;
	/* n < 0: the next character of the deck. */
	status.playerCharacterMapObjectId = n >= 0 && n < (int)deck.size ? n : (status.playerCharacterMapObjectId + 1) % (int)deck.size;
	return status.playerCharacterMapObjectId;
}

void SU_Move(uint64_t id, Vector3 *v)
{
	MapObject *o;
	(void)id;
	if (status.state != InBattle || objects == NULL || status.playerCharacterMapObjectId >= status.numObjects)
		return;
	o = &objects[status.playerCharacterMapObjectId];
	if (v->x != 0.0f || v->y != 0.0f) {
		o->direction = *v;
		o->positionCenter.x += v->x * 0.1f;
		o->positionCenter.y += v->y * 0.1f;
		o->targetCenter = o->positionCenter;
	}
}

int SU_Dodge(uint64_t id, Vector3 *v) { (void)id; (void)v; return status.state == InBattle; }
int SU_Guard(uint64_t id) { (void)id; return status.state == InBattle; }
int SU_Unguard(uint64_t id) { (void)id; return status.state == InBattle; }

uint32_t SU_GetDebugOption(void) { return debugOption; }
void SU_SetDebugOption(uint32_t option) { debugOption = option; }
int SU_GetStageLevel(void) { return stageLevel; }
void SU_SetStageLevel(int level) { stageLevel = level; }

void SU_CustomizeCharacter(int index, int weaponId, int weaponElement, int skillId, int skillElement, int skillEffectId,
	int specialAttackId, int specialAttackEffectId, int rarity)
{
	(void)skillId; (void)skillElement; (void)skillEffectId; (void)specialAttackId; (void)specialAttackEffectId; (void)rarity;
	if (objects == NULL || index < 0 || index >= status.numObjects)
		return;
	objects[index].weaponId = weaponIds[index] = weaponId;
	objects[index].weaponElement = weaponElement;
}

void SU_SetNPCAttackStartupTime(int ms) { npcAttackStartupTime = ms; }
void SU_SetVisibleRadius(float r) { visibleRadius = r; }
void SU_RebuildMotions(void) {}

/* No hits, buffs, attack areas or field effects happen in the stand-in's battle. */
int SU_GetPassiveSkillInfo(void *buffer, int n) { (void)buffer; (void)n; return 0; }
int SU_GetHitInfo(void *buffer, int n) { (void)buffer; (void)n; return 0; }
int SU_GetAttackArea(void *buffer, int n) { (void)buffer; (void)n; return 0; }
int SU_GetFieldEffectInfo(void *buffer, int n) { (void)buffer; (void)n; return 0; }

/* Only the deck's characters exist: bosses, gates and enemies are not found (-1). */
static int deck_slot(int searchType)
{
	if (searchType == SearchPlayingPlayerCharacter)
		return status.playerCharacterMapObjectId;
	if (searchType >= SearchPlayer1 && searchType <= SearchPlayer4)
		return searchType - SearchPlayer1;
	return -1;
}

int SU_GetWeaponId(int searchType)
{
	int i = deck_slot(searchType);
	return objects && i >= 0 && i < status.numObjects ? objects[i].weaponId : -1;
}

int SU_GetAssetId(int searchType)
{
	int i = deck_slot(searchType);
	return objects && i >= 0 && i < status.numObjects ? objects[i].assetId : -1;
}

int SU_GetGateWidth(int id) { (void)id; return 0; }
